/*
 * Lets the user enter an email, checks its format, asks the catch service to send a recovery code,
 * and then opens the code-entry page with the same email and navigation stack.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common.Helpers;
using AlsaNex.Repository;
using AlsaNex.View;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    public class EnterExistingEmailViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private readonly INavigation _navigation;
        private string _registerErrorText;

        private ICommand _requestPasswordResetCommand;

        public EnterExistingEmailViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _catchService = new CatchService();
        }

        /// <summary>
        /// A plain auto-property with no change event; the command reads it at the moment it runs.
        /// </summary>
        public string Email { get; set; }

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

        /// <summary>
        /// Follows RegisterErrorText, whose setter raises this property's change event.
        /// </summary>
        public bool ErrorTextVisible => !string.IsNullOrEmpty(RegisterErrorText);

        public ICommand RequestPasswordResetCommand =>
            _requestPasswordResetCommand ?? (_requestPasswordResetCommand = new Command(async () => await RequestPasswordReset()));

        private async Task RequestPasswordReset()
        {
            RegisterErrorText = null;

            // A badly formed address stops here, with no service call and no busy flags set.
            if (!ValidationHelper.IsValidEmail(Email))
            {
                RegisterErrorText = "Email is invalid.";
                return;
            }

            ShowIndicator = true;
            IsBusy = true;

            // Navigation follows as soon as this request completes; no result from it is inspected
            // here.
            await _catchService.RequestRecovercode(Email);

            await _navigation.PushAsync(new EnterRecoverCodeView(Email, _navigation));

            IsBusy = false;
            ShowIndicator = false;
        }
    }
}
