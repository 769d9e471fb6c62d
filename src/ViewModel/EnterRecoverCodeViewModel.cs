/*
 * Takes a numeric recovery code for an email passed in from the previous page. It checks the code
 * with the catch service and, if the service accepts it, opens the new-password page with the
 * email and the parsed code.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using AlsaNex.View;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    public class EnterRecoverCodeViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private readonly string _email;
        private readonly INavigation _navigation;
        private string _recoveryCode;
        private string _registerErrorText;
        private ICommand _validateRecoverCodeCommand;


        public EnterRecoverCodeViewModel(string email, INavigation navigation)
        {
            _email = email;
            _navigation = navigation;
            _catchService = new CatchService();
        }

        public string Recoverycode
        {
            get => _recoveryCode;
            set
            {
                // Only text that int.TryParse accepts, or empty text, is stored. For example,
                // "123" is kept, while "12a" or a number beyond int range leaves the old value,
                // and the change event makes the entry show it again.
                if (int.TryParse(value, out _) || string.IsNullOrEmpty(value))
                {
                    _recoveryCode = value;
                }
                OnPropertyChanged(nameof(Recoverycode));
            }
        }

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

        public ICommand ValidateRecoverCodeCommand =>
            _validateRecoverCodeCommand ?? (_validateRecoverCodeCommand = new Command(async () => await ValidateRecoverCode()));

        private async Task ValidateRecoverCode()
        {
            RegisterErrorText = null;

            // An empty code is reported before any busy flag is set or the service is called.
            if (string.IsNullOrEmpty(Recoverycode))
            {
                RegisterErrorText = "Please enter a recovery code.";
                return;
            }

            ShowIndicator = true;
            IsBusy = true;

            // Parse succeeds here because the setter stores only parseable or empty text, and
            // empty text returned above.
            var recoveryCodeValue = int.Parse(Recoverycode);

            // On rejection the busy flags are reset before returning, so the user can correct the
            // code and try again.
            if (!await _catchService.IsRecoverycodeValid(recoveryCodeValue, _email))
            {
                RegisterErrorText = "The Recoverycode is not valid.";
                IsBusy = false;
                ShowIndicator = false;
                return;
            }

            // Passes the parsed number and the email to the next page, which uses them to set the
            // new password.
            await _navigation.PushAsync(new SetNewPasswordView(_email, recoveryCodeValue, _navigation));

            IsBusy = false;
            ShowIndicator = false;
        }
    }
}
