/*
 * Login page that hides the navigation bar, binds itself to a LoginViewModel and forwards login
 * triggers to it. "LoginCompleted" messages from either FacebookView or FacebookLoginHandler start
 * the Facebook login, and the SignIn_Event handler starts the Apple login. Each time the page
 * appears, it clears the app cache and sets its padding from the iOS safe-area insets.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using AlsaNex.Common;
using AlsaNex.ViewModel;
using System;

namespace AlsaNex.View
{
    public partial class LoginView : ContentPage
    {
        private readonly LoginViewModel _viewModel;
        public LoginView()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform != Device.Android)
                this.BackgroundColor = (Color)Application.Current.Resources["BackgroundColorBright"];

            _viewModel = new LoginViewModel(this.Navigation, new ViewModel.FacebookLoginHandler());
            // The binding context is set before InitializeComponent, so XAML bindings attach to
            // this view model as they are created.
            this.BindingContext = _viewModel;

            InitializeComponent();

            AppCache.Instance.Delete("personalview_appearing");

            // Both subscriptions share one message name, so whichever sender publishes it runs the
            // same Facebook login.
            MessagingCenter.Subscribe<FacebookView>(this, "LoginCompleted", (sender) =>
            {
                FacebookLoginCompleted();
            });

            MessagingCenter.Subscribe<ViewModel.FacebookLoginHandler>(this, "LoginCompleted", (sender) =>
            {
                FacebookLoginCompleted();
            });
        }

        protected override void OnAppearing()
        {
            AppCache.Instance.Clear();

            var padding = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(this.On<iOS>());
            // The top and bottom safe-area insets are kept, while left and right become a fixed
            // 20.
            padding.Left = 20;
            padding.Right = 20;

            this.Padding = padding;

            base.OnAppearing();
        }

        private async void FacebookLoginCompleted()
        {
            await _viewModel.LoginWithFacebook();
        }

        /// <summary>
        /// Despite its name, this handler starts the Apple login.
        /// </summary>
        private async void SignIn_Event(object sender, EventArgs e)
        {
            await _viewModel.LoginWithApple();
        }
    }
}
