/*
 * A button that forwards each click to its SignIn event and sets its own look from ButtonStyle.
 * The constructor applies the style for the default value of ButtonStyle. Each later assignment
 * applies the style again, so setting ButtonStyle from markup after construction replaces the
 * first look.
 */
using System;
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class AppleSignInButton : Button
    {
        public AppleSignInButton() : base()
        {
            Text = Localization.AppResources.SignupWithApple;
            BorderWidth = 1;
            Clicked += AppleSignInButton_Clicked;
            ApplyButtonStyle();
        }

        /// <summary>
        /// All three styles use a transparent background, a height of 45 and a corner radius of 10,
        /// and differ only in text and border colours. A value outside the three cases leaves the
        /// current look unchanged.
        /// </summary>
        private void ApplyButtonStyle()
        {
            switch (ButtonStyle)
            {
                case AppleSignInButtonStyle.Black:
                    BackgroundColor = Color.Transparent;
                    TextColor = Color.White;
                    BorderColor = Color.Black;
                    HeightRequest = 45;
                    CornerRadius = 10;
                    BorderRadius = 10;
                    break;
                case AppleSignInButtonStyle.White:
                    BackgroundColor = Color.Transparent;
                    TextColor = Color.Black;
                    BorderColor = Color.White;
                    HeightRequest = 45;
                    BorderRadius = 10;
                    CornerRadius = 10;
                    break;
                case AppleSignInButtonStyle.WhiteOutline:
                    BackgroundColor = Color.Transparent;
                    TextColor = Color.Black;
                    BorderColor = Color.Black;
                    HeightRequest = 45;
                    CornerRadius = 10;
                    BorderRadius = 10;
                    break;
            }
        }

        private AppleSignInButtonStyle _buttonStyle;

        public AppleSignInButtonStyle ButtonStyle
        {
            get => _buttonStyle;
            set { _buttonStyle = value; ApplyButtonStyle(); }
        }

        private void AppleSignInButton_Clicked(object sender, EventArgs e)
        {
            SignIn?.Invoke(sender, e);
        }

        public event EventHandler SignIn;
        /// <summary>
        /// Raises SignIn directly with the given sender and arguments, without a click.
        /// </summary>
        public void InvokeSignInEvent(object sender, EventArgs e)
        {
            SignIn?.Invoke(sender, e);
        }

        /// <summary>
        /// Detaches the click handler, so later clicks no longer raise SignIn; InvokeSignInEvent
        /// still does.
        /// </summary>
        public void Dispose()
        {
            Clicked -= AppleSignInButton_Clicked;
        }
    }
}
