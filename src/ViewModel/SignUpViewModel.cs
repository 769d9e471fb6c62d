using System.Net;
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
    /// Creates an account with email and password; on success the user is logged in, the home
    /// page opens and the onboarding slides are shown once over it.
    /// </summary>
    public class SignUpViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private string _registerErrorText;

        public SignUpViewModel()
        {
            _catchService = new CatchService();
            SignUpCommand = new Command(async () => await SignUp());
        }

        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string RepeatPassword { get; set; }

        public ICommand SignUpCommand { get; }

        public string RegisterErrorText
        {
            get => _registerErrorText;
            set
            {
                _registerErrorText = value;
                OnPropertyChanged(nameof(RegisterErrorText));
                OnPropertyChanged(nameof(ErrorTextVisible));
            }
        }

        public bool ErrorTextVisible => !string.IsNullOrEmpty(RegisterErrorText);

        /// <summary>
        /// The first failing check is shown; null when the form is valid.
        /// </summary>
        private string Validate()
        {
            if (string.IsNullOrWhiteSpace(Firstname)) return AppResources.Firstname + " " + AppResources.Missing;
            if (string.IsNullOrWhiteSpace(Lastname)) return AppResources.Lastname + " " + AppResources.Missing;
            if (!ValidationHelper.IsValidEmail(Email)) return AppResources.InvalidEmail;
            if (!ValidationHelper.IsValidPassword(Password)) return AppResources.Password + ": " + AppResources.PasswordLengthInfo;
            if (Password != RepeatPassword) return AppResources.PasswordsNotEqual;
            return null;
        }

        private async Task SignUp()
        {
            RegisterErrorText = Validate();
            if (ErrorTextVisible)
            {
                return;
            }

            IsBusy = true;
            var result = await _catchService.SignUp(new Signup { Firstname = Firstname.Trim(), Lastname = Lastname.Trim(), Email = Email, Password = Password });
            IsBusy = false;

            if (result?.Item1 == null)
            {
                // A bare null is a connection failure; otherwise the status tells why.
                var message = result == null ? AppResources.ConnectionError
                    : result.Item2 == HttpStatusCode.NotAcceptable ? AppResources.EmailAlreadyExists
                    : $"{(int)result.Item2} {result.Item2}";
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, message, AppResources.Ok);
                return;
            }

            // From now on every call authenticates with these credentials.
            Settings.Default.Email = Email;
            Settings.Default.Password = Password;

            var masterView = LoginViewModel.OpenHome(result.Item1);
            await masterView.Navigation.PushModalAsync(new OnBoardingView());
        }
    }
}
