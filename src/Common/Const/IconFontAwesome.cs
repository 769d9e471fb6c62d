/*
 * Maps weather icon names to glyph code points in the FontAwesome icon font. Each code point is in
 * the Unicode private use area.
 */
namespace AlsaNex.Common.Const
{
    public static class IconFontAwesome
    {
        public const string CloudWithSun     = "\uf6c4";
        public const string Cloud            = "\uf0c2";
        public const string CloudSunRain     = "\uf743";
        public const string CloudRain        = "\uf73d";
        public const string Sun              = "\uf185";
        public const string Wind             = "\uf72e";
        public const string Barometer        = "\uf3fd";

    }
}
