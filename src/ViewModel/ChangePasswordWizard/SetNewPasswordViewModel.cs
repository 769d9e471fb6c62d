/*
 * Lets a user choose a new password during recovery. It checks the two entries locally, asks the
 * catch service whether the recovery code is valid for the email, and then asks that service to
 * set the password. The email, code and navigation are fixed at construction.
 * SetNewPasswordCommand runs SetNewPassword, which stops at the first failed check and reports it
 * through RegisterErrorText. An invalid code pops the page, success sends a "Logout" message, and
 * a failed change leaves an error on screen.
 */
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AlsaNex.ViewModel.ChangePasswordWizard
{
    public class SetNewPasswordViewModel : BindableViewModel
    {
        private readonly string _email;
        private readonly int _recoveryCode;
        private readonly INavigation _navigation;
        private readonly ICatchService _catchService;
        private ICommand _setNewPasswordCommand;
        private string _registerErrorText;

        public SetNewPasswordViewModel(string email, int recoveryCode, INavigation navigation) {
            _email = email;
            _recoveryCode = recoveryCode;
            _navigation = navigation;
            _catchService = new CatchService();


        }
        public string Password { get; set; }
        public string RepeatPassword { get; set; }

        /// <summary>
        /// Created on first read and then cached, so later reads return the same command instance.
        /// </summary>
        public ICommand SetNewPasswordCommand => _setNewPasswordCommand ?? (_setNewPasswordCommand = new Command(async () => { await SetNewPassword(); }));

        public string RegisterErrorText    
        {
            get => _registerErrorText;
            set
            {
                _registerErrorText = value;
                OnPropertyChanged(nameof(RegisterErrorText));
                // ErrorTextVisible is computed from this text, so it is notified as well; without
                // this the error label would not show or hide.
                OnPropertyChanged(nameof(ErrorTextVisible));
            }
        }

        public bool ErrorTextVisible => !string.IsNullOrEmpty(RegisterErrorText);

        private async Task SetNewPassword()
        {
            // Clearing first hides any message left from an earlier attempt.
            RegisterErrorText = null;
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(RepeatPassword))
            {
                RegisterErrorText = "All fields are required";
                return;
            }

            // Length is checked before equality, so "abc" typed twice reports "not valid" rather
            // than a mismatch.
            if (!IsValidPassword(Password))
            {
                RegisterErrorText = "The password is not valid.";
                return;
            }


            if (Password != RepeatPassword)
            {
                RegisterErrorText = "The password and repeated password is not equal";
                return;
            }

            ShowIndicator = true;
            IsBusy = true;

            // Check if recoverycode is valid
            var valid = await _catchService.IsRecoverycodeValid(_recoveryCode, _email);

            // An invalid code leaves the page without showing a message. The busy flags are reset
            // first so the indicator does not stay on.
            if (!valid)
            {
                IsBusy = false;
                ShowIndicator = false;
                await _navigation.PopAsync();
                return;
            }
            RegisterErrorText = string.Empty;

            // Change password
            var result = await _catchService.SetNewPassword(_email, Password, _recoveryCode);

            if (result)
            {
                MessagingCenter.Send(this, "Logout");
            } else
            {
                RegisterErrorText = "Could not set a new password. Please try again.";
                IsBusy = false;
                ShowIndicator = false;
                return;
            }

            IsBusy = false;
            ShowIndicator = false;
        }

        /// <summary>
        /// Accepts any password of 8 or more characters: "abcdefgh" passes and "abcdefg" fails.
        /// </summary>
        bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) return false;
            return password.Length >= 8;
        }
    }
}
