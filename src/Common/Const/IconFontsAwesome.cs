/*
 * Maps challenge and like icon names to FontAwesome glyph code points. Each glyph draws only with
 * the matching font family.
 */
namespace AlsaNex.Common.Const
{
    public static class IconFontsAwesome
    {
        
        public const string Trophy                  = "\uF091";
        public const string CircleArrow             = "\uf138";
        public const string JoinChallenge           = "\uf234";
        public const string EditChallenge           = "\uF044";
        public const string CreateChallenge         = "\uF067";
        public const string Like = "\uF164";

    }
}
