/*
 * Hosts a web view that loads the view model's login URI and checks each completed navigation for
 * a redirect carrying an access token. On a match it closes the page, saves the token to settings,
 * reloads the login URI, clears cookies and sends "LoginCompleted". A settings flag marks this
 * page as latest while it is constructed or showing.
 */
using AlsaNex.ViewModel;
using AlsaNex.Common;
using System;
using Xamarin.Forms;

namespace AlsaNex.View
{
    public partial class FacebookView : ContentPage
    {
        private readonly FacebookViewModel _viewModel;

        public FacebookView()
        {
            Settings.Default.LatestPageFaceBook = true;

            if (Device.RuntimePlatform != Device.Android)
            {
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorBright"];
            }

            _viewModel = new FacebookViewModel(Navigation);

            BindingContext = _viewModel;

            // Browser only exists after InitializeComponent, so its source and handler are set
            // afterwards.
            InitializeComponent();
            Browser.Source = _viewModel.FacebookLoginUri;
            Browser.Navigated += Browser_Navigated;
        }

        protected override void OnAppearing()
        {
            Settings.Default.LatestPageFaceBook = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Settings.Default.LatestPageFaceBook = false;
            base.OnDisappearing();
        }

        private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            if (e.Url.Contains("access_token") && e.Url.Contains("&expires_in="))
            {
                Browser.IsVisible = false;
                Navigation.PopAsync();
                string token = e.Url.Replace("https://www.facebook.com/connect/login_success.html#access_token=", "");
                // Example: "…#access_token=abc&expires_in=3600" becomes "abc&expires_in=3600"
                // after Replace, then Remove leaves "abc".
                string tokenResult = token.Remove(token.IndexOf("&expires_in="));
                Settings.Default.ShortLivedFacebookAccessToken = tokenResult;
                Settings.Default.LatestPageFaceBook = false;
                // Detaching before resetting Source keeps that reload from re-entering this
                // handler.
                Browser.Navigated -= Browser_Navigated;
                Browser.Source = _viewModel.FacebookLoginUri;
                DependencyService.Get<Common.Abstraction.IClearCookies>().Clear();
                MessagingCenter.Send(this, "LoginCompleted");
            }
        }
    }
}
