/*
 * Starts the app and decides from stored settings whether to show the signed-in shell or a login
 * screen. The constructor configures the platform, loads the XAML, applies the culture, checks the
 * login state, subscribes to logout messages and starts analytics. CheckLoginStatus runs at
 * construction, on resume and after each logout. When a Facebook token, an Apple refresh token, or
 * an email with a password is stored, it starts notifications and a background profile refresh,
 * and shows MasterView if no page exists yet. Each background refresh writes user fields into
 * Settings and then broadcasts "UserRefreshed" through MessagingCenter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Common.Abstraction;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.Language;
using AlsaNex.Localization;
using AlsaNex.Repository;
using AlsaNex.View;
using AlsaNex.ViewModel;
using AlsaNex.ViewModel.ChangePasswordWizard;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace AlsaNex
{
    public partial class App
    {
        public static double ScreenWidth;
        public static double ScreenHeight;

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense(
                "YOUR_SYNCFUSION_LICENSE_KEY");

            // With Resize, Android shrinks the window when the soft keyboard opens, so that
            // focused entries stay visible above it.
            Xamarin.Forms.Application.Current
                .On<Xamarin.Forms.PlatformConfiguration.Android>()
                .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // This must run before CheckLoginStatus, which reads application resources by key. A
            // key missing from the ResourceDictionary indexer throws KeyNotFoundException.
            InitializeComponent();

            // The culture is set before any page is built, so pages created by CheckLoginStatus
            // read AppResources in that culture.
            SetCulture();

            CheckLoginStatus();

            SetupSubscriptions();

            GoogleAnalyticsHelper.Init();
        }

        private void SetupSubscriptions()
        {
            // Both subscriptions use the message name "Logout", but each is filtered by sender
            // type. A MenuViewModel sender logs out directly, while a SetNewPasswordViewModel
            // sender first shows a success alert.
            MessagingCenter.Subscribe<MenuViewModel>(this, "Logout", (sender) => { Logout(); });

            MessagingCenter.Subscribe<SetNewPasswordViewModel>(this, "Logout",
                (sender) => { PasswordReseted(); });
        }

        private void PasswordReseted()
        {
            // DisplayAlert returns a task that is not awaited, so Logout runs straight away while
            // the alert is still open.
            Current.MainPage.DisplayAlert(Localization.AppResources.Success, Localization.AppResources.PasswordUpdated, Localization.AppResources.Ok);
            Logout();
        }

        private void Logout()
        {
            Settings.Default.LatestPageFaceBook = false;

            // The keys are copied with ToList first, because removing entries from the dictionary
            // while enumerating it would throw InvalidOperationException.
            foreach (var key in Properties.Select(p => p.Key).ToList())
            {
                Properties.Remove(key);
            }
            // The password is kept apart from Properties, in secure storage.
            Settings.Default.Password = null;

            AppCache.Instance.Clear();

            // Because LatestPageFaceBook was just cleared, CheckLoginStatus replaces the page with
            // the login screen unless IsLastActivePageEnterRecoveryCode is set or a Facebook or
            // Apple token is still stored.
            SetCulture();
            CheckLoginStatus();
        }

        protected override void OnStart()
        {
            // The flag is reset on every start, so a value left over from a previous run cannot
            // keep the current page in place.
            Settings.Default.LatestPageFaceBook = false;
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            CheckLoginStatus();
        }

        private void SetCulture()
        {
            // The nullable setting is given false the first time it is found unset.
            if (Settings.Default.UseImperialUnits == null)
            {
                Settings.Default.UseImperialUnits = false;
            }

            // The culture comes from the platform ILocalize service and is stored in
            // AppResources.Culture, so every resource getter uses it. It is then passed back to
            // SetLocale.
            var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            Localization.AppResources.Culture = culture;
            DependencyService.Get<ILocalize>().SetLocale(culture);
        }

        private void CheckLoginStatus()
        {
            // Because && binds tighter than ||, the test reads: Facebook token, or Apple token, or
            // (password and email). For example, with an email stored, no password and no tokens,
            // the result is false and the login branch runs.
            if (!string.IsNullOrEmpty(Settings.Default.LongLivedFacebookAccessToken) ||
                !string.IsNullOrEmpty(Settings.Default.AppleRefreshToken) ||
                !string.IsNullOrEmpty(Settings.Default.Password) &&
                !string.IsNullOrEmpty(Settings.Default.Email))
            {
                // iOS calls the synchronous Initialize. Other platforms call InitializeAsync
                // without awaiting it.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<INotification>().Initialize();
                }
                else
                {
                    DependencyService.Get<INotification>().InitializeAsync();
                }

                // Exactly one refresh runs. If both tokens are stored, the Facebook refresh wins.
                if (!string.IsNullOrEmpty(Settings.Default.LongLivedFacebookAccessToken))
                {
                    RefreshFaceBookUserData();
                }
                else if (!string.IsNullOrEmpty(Settings.Default.AppleRefreshToken))
                {
                    RefreshAppleUserData();
                }
                else
                {
                    RefreshUserDataWithCredentials();
                }

                // An existing page is kept, so that a resume does not reset the user's navigation.
                if (MainPage == null)
                {
                    MainPage = new MasterView();
                }
            }
            else
            {
                // While either flag is set, the current page stays instead of being replaced by
                // the login screen; with no page yet, as at a start, the login screen is shown.
                if (MainPage == null || !Settings.Default.LatestPageFaceBook && !Settings.Default.IsLastActivePageEnterRecoveryCode)
                {
                    // The login view is wrapped in a NavigationPage so it can push further pages.
                    // Large titles are switched off on iOS.
                    var navigationPage = new Xamarin.Forms.NavigationPage(new LoginView());
                    navigationPage.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetPrefersLargeTitles(false);
                    navigationPage.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetLargeTitleDisplay(Xamarin.Forms
                        .PlatformConfiguration
                        .iOSSpecific.LargeTitleDisplayMode.Never);

                    // Only iOS also sets the bar background colour. Both branches use the same
                    // text colour.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        navigationPage.BarTextColor = (Color) Xamarin.Forms.Application.Current.Resources["AccentColorGreen"];
                        navigationPage.BarBackgroundColor = (Color) Xamarin.Forms.Application.Current.Resources[
                            "ListviewBackgroundColor"];
                    }
                    else
                    {
                        navigationPage.BarTextColor = (Color) Xamarin.Forms.Application.Current.Resources["AccentColorGreen"];
                    }


                    MainPage = navigationPage;
                }
            }
        }

        private void RefreshFaceBookUserData()
        {
            // Task.Run executes the refresh on the thread pool. Settings are written, and
            // "UserRefreshed" subscribers are invoked, off the UI thread.
            Task.Run(async () =>
            {
                var service = new CatchService();
                var catcher = await service.RefreshFacebookLogin(Settings.Default.LongLivedFacebookAccessToken);

                // The Facebook ids and CurrentUserId are filled only when they are empty. The
                // name, profile image and ShowAds are overwritten on every refresh.
                if (Settings.Default.CurrentUserFacebookUserId == null)
                {
                    Settings.Default.CurrentUserFacebookUserId = catcher.FacebookUserId;
                    Settings.Default.LastUsedFacebookUserId = catcher.FacebookUserId;
                }

                if (Settings.Default.CurrentUserId == null)
                {
                    Settings.Default.CurrentUserId = catcher.UserId;
                }

                Settings.Default.CurrentUserName = catcher.ToNickname();
                Settings.Default.CurrentUserCustomProfileImage = catcher.CustomProfileImage;
                Settings.Default.ShowAds = catcher.ShowAd;
                MessagingCenter.Send(this, "UserRefreshed");
            });
        }
        
        private void RefreshAppleUserData()
        {
            Task.Run(async () =>
            {
                var service = new CatchService();
                var catcher = await service.RefreshAppleLogin(Settings.Default.AppleRefreshToken);

                // A null result leaves Settings untouched and sends no "UserRefreshed" message.
                if (catcher == null)
                {
                    return;
                }

                if (Settings.Default.CurrentUserId == null)
                {
                    Settings.Default.CurrentUserId = catcher.UserId;
                }

                Settings.Default.CurrentUserName = catcher.ToNickname();
                Settings.Default.CurrentUserCustomProfileImage = catcher.CustomProfileImage;
                Settings.Default.ShowAds = catcher.ShowAd;
                MessagingCenter.Send(this, "UserRefreshed");
            });
        }

        private void RefreshUserDataWithCredentials()
        {
            Task.Run(async () =>
            {
                var service = new CatchService();
                var catcher = await service.LoginWithCredentialAsync();
                // This path sets no user ids, only ShowAds and the display fields.
                Settings.Default.ShowAds = catcher.ShowAd;
                Settings.Default.CurrentUserName = catcher.ToNickname();
                Settings.Default.CurrentUserCustomProfileImage = catcher.CustomProfileImage;
                MessagingCenter.Send(this, "UserRefreshed");
            });
        }
    }
}
