/*
 * Edits one tournament. LoadTournament fetches it by id, keeps the contract object and copies its
 * fields into bindable properties and a fresh TournamentInfoViewModel. SaveTournament writes those
 * properties back onto the same object and sends it whole, so fields not edited here go back as
 * they were read. Saving does nothing until a load has succeeded. A successful save drops the home
 * page's cache key and closes the page; a failed one shows an alert and keeps the edits.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Localization;
using AlsaNex.Repository;
using AlsaNex.UserControls.TournamentInfo;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// Backs the tournament settings screen: loads one tournament, edits its name, lock, catch
    /// locations, custom code, dates and texts, and saves it back. Mode and species stay as they are.
    /// </summary>
    public class SettingEditTournamentViewModel : BindableViewModel
    {
        private readonly int _tournamentId;
        private readonly INavigation _navigation;
        private readonly ICatchService _catchService;
        private Model.Contract.Tournament _tournament;
        /// <summary>
        /// Given an instance up front so the bindings have an object before the load replaces it.
        /// </summary>
        private TournamentInfoViewModel _tournamentInfoViewModel = new TournamentInfoViewModel();
        private string _tournamentName;
        private string _customInvitationCode;
        private bool _tournamentLocked;
        private bool _catchLocationVisible;
        private bool _hasTournamentNameError;
        private ICommand _saveCommand;

        public SettingEditTournamentViewModel(int tournamentId, INavigation navigation)
        {
            _tournamentId = tournamentId;
            _navigation = navigation;
            _catchService = new CatchService();
        }

        public TournamentInfoViewModel TournamentInfoViewModel
        {
            get => _tournamentInfoViewModel;
            set { _tournamentInfoViewModel = value; OnPropertyChanged(nameof(TournamentInfoViewModel)); }
        }

        public string TournamentName
        {
            get => _tournamentName;
            set { _tournamentName = value; OnPropertyChanged(nameof(TournamentName)); }
        }

        public string CustomInvitationCode
        {
            get => _customInvitationCode;
            set { _customInvitationCode = value; OnPropertyChanged(nameof(CustomInvitationCode)); }
        }

        public bool TournamentLocked
        {
            get => _tournamentLocked;
            set { _tournamentLocked = value; OnPropertyChanged(nameof(TournamentLocked)); }
        }

        public bool CatchLocationVisible
        {
            get => _catchLocationVisible;
            set { _catchLocationVisible = value; OnPropertyChanged(nameof(CatchLocationVisible)); }
        }

        public bool HasTournamentNameError
        {
            get => _hasTournamentNameError;
            set { _hasTournamentNameError = value; OnPropertyChanged(nameof(HasTournamentNameError)); }
        }

        /// <summary>
        /// Created on the first read and reused after that.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveTournament()));

        /// <summary>
        /// A tournament that cannot be read (gone, not a member, no connection) ends the page.
        /// </summary>
        public async Task LoadTournament()
        {
            IsBusy = true;
            _tournament = await _catchService.GetTournament(_tournamentId);
            IsBusy = false;

            if (_tournament == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Oops, AppResources.Failed, AppResources.Ok);
                await _navigation.PopAsync();
                return;
            }

            TournamentName = _tournament.Name;
            CustomInvitationCode = _tournament.CustomInvitationCode;
            TournamentLocked = _tournament.IsLocked;
            CatchLocationVisible = _tournament.CatchLocationVisible;
            // A new instance is assigned rather than its fields changed, so one notification
            // updates the whole info control. Each DateTime is split into date and time of day: a
            // 14:30 start gives that day at midnight and 14:30. A missing time becomes zero, while
            // a missing date stays null.
            TournamentInfoViewModel = new TournamentInfoViewModel
            {
                SelectedStartDate = _tournament.StartTime?.Date,
                SelectedStartTime = _tournament.StartTime?.TimeOfDay ?? TimeSpan.Zero,
                SelectedEndDate = _tournament.EndTime?.Date,
                SelectedEndTime = _tournament.EndTime?.TimeOfDay ?? TimeSpan.Zero,
                TournamentInformation = _tournament.Information,
                TournamentRules = _tournament.Rules
            };
        }

        private async Task SaveTournament()
        {
            // Recomputed on every save, so the error clears once a name is entered. A name of only
            // whitespace counts as missing.
            HasTournamentNameError = string.IsNullOrWhiteSpace(TournamentName);
            // Returns when nothing was loaded, for example after a failed load.
            if (_tournament == null || HasTournamentNameError) return;

            IsBusy = true;
            _tournament.Name = TournamentName;
            // An empty code is sent as null, as on creation, so the generated code applies again.
            _tournament.CustomInvitationCode = string.IsNullOrEmpty(CustomInvitationCode) ? null : CustomInvitationCode;
            _tournament.IsLocked = TournamentLocked;
            _tournament.CatchLocationVisible = CatchLocationVisible;
            // Start and End come from the info control's view model, which holds the picked dates
            // and times.
            _tournament.StartTime = TournamentInfoViewModel.Start;
            _tournament.EndTime = TournamentInfoViewModel.End;
            _tournament.Information = TournamentInfoViewModel.TournamentInformation;
            _tournament.Rules = TournamentInfoViewModel.TournamentRules;

            // The edited values stay on _tournament whatever the result, so a retry sends the same
            // values again.
            var success = await _catchService.UpdateTournamentAsync(_tournament);
            IsBusy = false;

            if (success)
            {
                // The home page lists the tournament names, so it reloads on its next appearance.
                AppCache.Instance.Delete("personalview_appearing");
                await _navigation.PopAsync();
            }
            else
            {
                // The page stays open with the entered values, so the user can try again.
                await Application.Current.MainPage.DisplayAlert(AppResources.Oops, AppResources.Failed, AppResources.Ok);
            }
        }
    }
}
