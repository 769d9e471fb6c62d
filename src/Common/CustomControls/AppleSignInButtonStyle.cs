/*
 * Appearance choices for an Apple sign-in button control.
 */
using Xamarin.Forms;


namespace AlsaNex.Common.CustomControls
{
    public enum AppleSignInButtonStyle
    {
        Black,
        White,
        WhiteOutline
    }
}
