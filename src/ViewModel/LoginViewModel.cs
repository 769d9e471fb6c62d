using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.View;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The login page: email and password, Facebook and Apple, and the ways on to sign-up and
    /// password recovery. Every successful login ends in OpenHome.
    /// </summary>
    public class LoginViewModel : BindableViewModel
    {
        private readonly INavigation _navigation;
        private readonly IFacebookLoginHandler _facebookLoginHandler;
        private readonly ICatchService _catchService;

        public LoginViewModel(INavigation navigation, IFacebookLoginHandler facebookLoginHandler)
        {
            _navigation = navigation;
            _facebookLoginHandler = facebookLoginHandler;
            _catchService = new CatchService();

            LoginWithCredentialsCommand = new Command(async () => await LoginWithCredentials());
            LoginWithFacebookCommand = new Command(async () =>
            {
                // Keeps the login page in place while the Facebook flow runs; the handler resets it.
                Settings.Default.LatestPageFaceBook = true;
                await _facebookLoginHandler.LoginFacebookAsync();
            });
            ForgotPasswordCommand = new Command(async () => await _navigation.PushAsync(new EnterExistingEmailView(_navigation)));
            SignUpCommand = new Command(async () => await _navigation.PushAsync(new SignUpView()));
        }

        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The page has no background image of its own.
        /// </summary>
        public string BackgroundImage => null;

        public ICommand LoginWithCredentialsCommand { get; }

        public ICommand LoginWithFacebookCommand { get; }

        public ICommand ForgotPasswordCommand { get; }

        public ICommand SignUpCommand { get; }

        /// <summary>
        /// Stores the logged-in user as App's refresh does and replaces the whole page stack with
        /// the home page (App only builds MasterView when no page exists yet).
        /// </summary>
        public static MasterView OpenHome(Catcher catcher)
        {
            Settings.Default.CurrentUserId = catcher.UserId;
            Settings.Default.CurrentUserName = catcher.ToNickname();
            Settings.Default.CurrentUserCustomProfileImage = catcher.CustomProfileImage;
            Settings.Default.ShowAds = catcher.ShowAd;

            var masterView = new MasterView();
            Application.Current.MainPage = masterView;
            return masterView;
        }

        public async Task LoginWithFacebook()
        {
            IsBusy = true;
            var catcher = await _catchService.FacebookLogin(Settings.Default.ShortLivedFacebookAccessToken);
            IsBusy = false;

            if (catcher == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, AppResources.LoginFailed, AppResources.Ok);
                return;
            }

            // The long-lived token is the Bearer of every later call and marks the login at start.
            Settings.Default.LongLivedFacebookAccessToken = catcher.FacebookToken;
            Settings.Default.CurrentUserFacebookUserId = catcher.FacebookUserId;
            Settings.Default.LastUsedFacebookUserId = catcher.FacebookUserId;
            OpenHome(catcher);
        }

        public async Task LoginWithApple()
        {
            var account = await DependencyService.Get<IAppleSignInService>().SignInAsync();

            // Null means the user cancelled.
            if (account == null)
            {
                return;
            }

            // Apple gives the names only on the first sign-in, so they are kept for later ones.
            if (!string.IsNullOrEmpty(account.Firstname)) Settings.Default.AppleUserFirstname = account.Firstname;
            if (!string.IsNullOrEmpty(account.Lastname)) Settings.Default.AppleUserLastname = account.Lastname;
            Settings.Default.AppleIdentityCode = account.AuthorizationCode;

            IsBusy = true;
            var catcher = await _catchService.AppleLogin(account.AuthorizationCode, Settings.Default.AppleUserFirstname, Settings.Default.AppleUserLastname);
            IsBusy = false;

            if (catcher == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, AppResources.LoginFailed, AppResources.Ok);
                return;
            }

            Settings.Default.AppleRefreshToken = catcher.AppleRefreshToken;
            OpenHome(catcher);
        }

        private async Task LoginWithCredentials()
        {
            if (!ValidationHelper.IsValidEmail(Email) || !ValidationHelper.IsValidPassword(Password))
            {
                var message = ValidationHelper.IsValidEmail(Email)
                    ? AppResources.Password + ": " + AppResources.PasswordLengthInfo
                    : AppResources.InvalidEmail;
                await Application.Current.MainPage.DisplayAlert(AppResources.Validation, message, AppResources.Ok);
                return;
            }

            // Basic auth is built from the stored credentials only, so they are stored first.
            Settings.Default.Email = Email;
            Settings.Default.Password = Password;

            IsBusy = true;
            var catcher = await _catchService.LoginWithCredentialAsync();
            IsBusy = false;

            if (catcher == null)
            {
                // Otherwise App would count the rejected credentials as a login on the next start.
                Settings.Default.Email = null;
                Settings.Default.Password = null;
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, AppResources.LoginFailed, AppResources.Ok);
                return;
            }

            OpenHome(catcher);
        }
    }
}
