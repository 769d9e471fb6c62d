/*
 * Holds Segoe icon font glyphs as string constants, so XAML and code can name an icon instead of
 * writing its escaped code point. Each value is one character in the Unicode private use area. It
 * draws as an icon only when the control uses the matching font. Upper and lower case hex digits
 * in the escapes mean the same character.
 */
namespace AlsaNex.Common.Const
{
    public static class IconFontsSegoe
    {
        public const string RightArrow              = "\uE26B";
        public const string JoinTourney             = "\ue8fa";
        /// <summary>
        /// JoinChallenge also exists in IconFontsAwesome with a different code point. The class you
        /// choose decides which font's glyph you get.
        /// </summary>
        public const string JoinChallenge           = "\ue716";
        public const string CreateTourney           = "\ue109";
        public const string CreateChallengePlus     = "\uecc8";
        public const string ActiveTournament        = "\ue1f7";
        public const string ClosedTournament        = "\ue1f6";
        public const string Refresh                 = "\ue117";
        public const string Logout                  = "\ue7e8";
        public const string EditTournament          = "\ue929";
        public const string EditProfile             = "\ue779";
        public const string Home                    = "\ue80f";
        /// <summary>
        /// Home, Home2 and HomeBlack are three distinct code points, as are Heart and HeartBlack.
        /// Swapping the names changes the glyph that is drawn.
        /// </summary>
        public const string Home2                   = "\ue10f";
        public const string HomeBlack               = "\uea8a";
        public const string Map                     = "\ue1c4";
        public const string Participant             = "\ue125";
        public const string Star                    = "\ue24a";        
        public const string Point                   = "\ue1d2";
        public const string Image = "\ueb9f";
        public const string Hamburger = "\ue700";
        public const string Settings = "\ue713";
        public const string Heart = "\ueb51";
        public const string HeartBlack = "\ueb52";
    }
}
