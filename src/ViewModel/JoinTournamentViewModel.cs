/*
 * Joins a tournament by invitation code. SaveCommand runs JoinTournament, which disables input,
 * shows the busy state and clears any old error; an empty code shows an error without calling the
 * service. The service returns the tournament name, and a null or empty name counts as failure. On
 * success, the view model sends MenuHome, records an analytics event and shows the tournament name
 * in an alert.
 */
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Localization;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{

    public class JoinTournamentViewModel : BindableViewModel
    {

        private readonly ICatchService _catchService;


        public JoinTournamentViewModel()
        {
            _catchService = new CatchService();
        }

        /// <summary>
        /// Plain property with no change notice; it is only read by JoinTournament, not pushed to
        /// the view.
        /// </summary>
        public string InvitationCode { get; set; }

        private bool _enableInput = true;
        public bool EnableInput
        {
            get => _enableInput;
            set { _enableInput = value; OnPropertyChanged("EnableInput"); }
        }

        private bool _errorTextVisible;
        public bool ErrorTextVisible
        {
            get => _errorTextVisible;
            set { _errorTextVisible = value; OnPropertyChanged("ErrorTextVisible"); }
        }

        private string _joinErrorText;
        public string JoinErrorText
        {
            get => _joinErrorText;
            set { _joinErrorText = value; OnPropertyChanged("JoinErrorText"); }
        }

        private ICommand _saveCommand;


        public ICommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () => await JoinTournament()));

        private async System.Threading.Tasks.Task JoinTournament()
        {
            IsBusy = true;
            EnableInput = false;
            ShowOrHideError(null);

            string tournamentName;

            if (!string.IsNullOrEmpty(InvitationCode))
            {
                tournamentName = await _catchService.JoinTournamentAsync(InvitationCode);
                // The cached personal view flag is cleared after every call with a code, whether
                // or not the join succeeded.
                AppCache.Instance.Delete("personalview_appearing");


                if (string.IsNullOrEmpty(tournamentName))
                {
                    ShowOrHideError(AppResources.JoinChallengeErrorNotExist);

                    IsBusy = false;
                    EnableInput = true;
                    return;
                }
            }
            else
            {
                ShowOrHideError(AppResources.JoinChallengeError);

                IsBusy = false;
                EnableInput = true;
                return;
            }

            // Busy and input are restored on each of the three exit paths before anything else
            // happens.
            IsBusy = false;
            EnableInput = true;

            MessagingCenter.Send(this, "MenuHome");

            await GoogleAnalyticsHelper.SendEvent("JoinedTournament");

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Success, $"{AppResources.JoinMessageOk} {tournamentName}", AppResources.Ok);
            });
        }

        /// <summary>
        /// A null or empty message hides the error label and clears its text; any other message
        /// shows it.
        /// </summary>
        private void ShowOrHideError(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                ErrorTextVisible = false;
                JoinErrorText = string.Empty;

            }
            else
            {
                ErrorTextVisible = true;
                JoinErrorText = message;
            }
        }
    }
}
