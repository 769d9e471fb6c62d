/*
 * Drives the home page. LoadAsync builds a list whose first row is the personal log, followed by
 * the user's tournaments minus the hidden ones, each with a count of unseen catches, and then
 * fetches the two totals. The navigation buttons only send MessagingCenter messages with this view
 * model as sender, while opening a row pushes a page through the INavigation passed in. A row's
 * menu edits the tournament by message, or deletes, hides or shares it. Two subscriptions reload
 * the list when settings change and refresh the name after the background user refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.View.PersonalLog;
using AlsaNex.View.Tournament;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The home page: the personal log and the user's tournaments, the user's totals, and the
    /// buttons whose messages MasterView turns into navigation.
    /// </summary>
    public class PersonalViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private readonly INavigation _navigation;
        private ObservableCollection<TournamentItem> _tournaments = new ObservableCollection<TournamentItem>();
        private int _totalFishCount;
        private int _totalWinsCount;

        public PersonalViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _catchService = new CatchService();

            ShowMenuCommand = SendCommand("ShowMenu");
            ShowForecastCommand = SendCommand("ShowForecast");
            ShowSettingsCommand = SendCommand("ShowSettings");
            ShowRegisterCatchCommand = SendCommand("ShowRegisterCatch");
            CreateTournamentCommand = SendCommand("CreateTournament");
            JoinTournamentCommand = SendCommand("JoinTournament");
            EditProfileCommand = SendCommand("EditProfile");
            RefreshCommand = new Command(async () => await LoadAsync());
            // The tapped row arrives as the command parameter.
            TournamentMenuCommand = new Command<TournamentItem>(async item => await ShowTournamentMenu(item));

            // The settings flyout can change which tournaments are listed while this page stays
            // on screen, so it does not appear again.
            MessagingCenter.Subscribe<SettingsViewModel>(this, "SettingsChanged", async sender => await LoadAsync());

            // The start refreshes the user in the background, often after this page has shown
            // the stored name.
            MessagingCenter.Subscribe<App>(this, "UserRefreshed",
                sender => Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(UserName))));
        }

        public ICommand ShowMenuCommand { get; }
        public ICommand ShowForecastCommand { get; }
        public ICommand ShowSettingsCommand { get; }
        public ICommand ShowRegisterCatchCommand { get; }
        public ICommand CreateTournamentCommand { get; }
        public ICommand JoinTournamentCommand { get; }
        public ICommand EditProfileCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand TournamentMenuCommand { get; }

        /// <summary>
        /// Read from the settings on every get, so raising PropertyChanged is enough to show a new
        /// name.
        /// </summary>
        public string UserName => Settings.Default.CurrentUserName;

        public ObservableCollection<TournamentItem> Tournaments
        {
            get => _tournaments;
            set { _tournaments = value; OnPropertyChanged(nameof(Tournaments)); }
        }

        public int TotalFishCount
        {
            get => _totalFishCount;
            set { _totalFishCount = value; OnPropertyChanged(nameof(TotalFishCount)); }
        }

        public int TotalWinsCount
        {
            get => _totalWinsCount;
            set { _totalWinsCount = value; OnPropertyChanged(nameof(TotalWinsCount)); }
        }

        /// <summary>
        /// Always reads null: a selection opens the row and is cleared again, so the same row can
        /// be tapped once more.
        /// </summary>
        public TournamentItem SelectedTournament
        {
            get => null;
            set
            {
                if (value == null)
                {
                    return;
                }

                OnPropertyChanged(nameof(SelectedTournament));
                _ = OpenTournament(value);
            }
        }

        public async Task LoadAsync()
        {
            // A call made while a load runs returns at once without waiting for it, so the
            // settings message, pull-to-refresh and the page's appearance do not start overlapping
            // loads.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            var hidden = Settings.Default.HiddenTournaments;
            var viewed = Settings.Default.GetNumberOfCatchesLastViewed();
            // The first row stands for the personal log and is not fetched from the server; it
            // carries the current user's profile image and id.
            var items = new List<TournamentItem>
            {
                new TournamentItem(AppResources.Mylog, 0, false, null, TournamentType.None, true, 1, 0, false, true,
                    ImageHelper.GetCurrentUserProfileImageUrl(), Settings.Default.CurrentUserId, null, false, 0, 0,
                    null, null, null, null, null, null, null, null)
            };

            var tournaments = await _catchService.GetUserTournamentAsync(Settings.Default.FilterOutClosedTournaments);
            // Hidden tournaments are matched by the string form of their id, which is the form
            // HideTournament stores.
            foreach (var tournament in (tournaments ?? Enumerable.Empty<Model.Contract.Tournament>()).Where(t => !hidden.Contains(t.Id.ToString())))
            {
                // New catches: those of the others minus the count seen when the tournament was
                // last opened.
                var lastViewed = viewed.FirstOrDefault(v => v.TournamentId == tournament.Id)?.FishCount ?? 0;
                // Example: 12 catches in all, 3 of them the user's own and 5 seen last time gives
                // 4 new. With 10 seen last time the result would be -1, which Math.Max raises to
                // 0. A tournament never opened counts all catches by others as new.
                items.Add(ToTournamentItem(tournament, Math.Max(0, tournament.NumberOfCatch - tournament.MyCatchCount - lastViewed)));
            }

            Tournaments = new ObservableCollection<TournamentItem>(items);
            // The rows are set before the totals are fetched, so they show first; the two totals
            // are fetched one after the other.
            TotalFishCount = await _catchService.TotalFishCount();
            TotalWinsCount = await _catchService.TotalWinsCount();
            // Also raised here because the stored name may have changed since the last load.
            OnPropertyChanged(nameof(UserName));

            IsBusy = false;
        }

        public static TournamentItem ToTournamentItem(Model.Contract.Tournament t, int numberOfNewCatch)
        {
            // Uses the custom code if it is non-empty, else the generated code as text, else null.
            // Example: an empty custom code and generated code 1234 give "1234".
            var code = string.IsNullOrEmpty(t.CustomInvitationCode) ? t.InvitationCode?.ToString() : t.CustomInvitationCode;
            // A null Id maps to 0 and a null IsClosed to false. No image is given, as only the
            // personal log row has one.
            return new TournamentItem(t.Name, t.Id ?? 0, t.IsClosed ?? false, t.TournamentFishType, t.TournamentType,
                t.CatchLocationVisible, t.NumberOfParticipants, t.NumberOfCatch, true, false, null, t.AdminUserId, code,
                t.IsLocked, numberOfNewCatch, t.MyCatchCount, t.Information, t.Rules, t.ApiKey, t.StartTime, t.EndTime,
                t.ScoreBoardWidgetCode, t.ScoreBoardApiUrl, t.ScoreboardPageUrl);
        }

        /// <summary>
        /// Each command sends the given text with this view model as sender, so listeners must
        /// subscribe on the PersonalViewModel type.
        /// </summary>
        private ICommand SendCommand(string message) => new Command(() => MessagingCenter.Send(this, message));

        private async Task OpenTournament(TournamentItem item)
        {
            // The badge is cleared before the page is pushed.
            item.ShowCatchBadge = false;
            await _navigation.PushAsync(item.IsPersonalLog
                ? (Page)new PersonalLogTabRootView()
                : new TournamentTabRoot(item, new CatchService()));
        }

        private async Task ShowTournamentMenu(TournamentItem item)
        {
            var actions = new List<string>();
            // The options offered follow the item's flags. Delete is passed as the destructive
            // button, so it appears only when IsPossibleToDelete is true.
            if (item.IsPossibleToEdit) actions.Add(AppResources.Edit);
            if (item.IsPossibleToHide) actions.Add(AppResources.Hide);
            if (item.IsPossibleToShare) actions.Add(AppResources.Share);

            var page = Application.Current.MainPage;
            var action = await page.DisplayActionSheet(item.Title, AppResources.Cancel,
                item.IsPossibleToDelete ? AppResources.Delete : null, actions.ToArray());

            // The answer is compared with the localized texts. Cancel or dismissing the sheet
            // matches no branch, so nothing happens.
            if (action == AppResources.Edit)
            {
                // The listener of "EditTournament" does the editing and receives the tournament id
                // as its argument.
                MessagingCenter.Send(this, "EditTournament", item.Id);
            }
            else if (action == AppResources.Delete)
            {
                if (await page.DisplayAlert(AppResources.Delete, AppResources.Confirm, AppResources.Yes, AppResources.No))
                {
                    // Runs only after the confirmation. The list is then reloaded from the server
                    // rather than the row being removed.
                    await _catchService.DeleteTournament(item.Id);
                    await LoadAsync();
                }
            }
            else if (action == AppResources.Hide)
            {
                // Hiding is local: the id is stored in the settings and the row is removed from
                // the current collection without a reload. Later loads filter it out.
                await Settings.Default.HideTournament(item.Id.ToString());
                Tournaments.Remove(item);
            }
            else if (action == AppResources.Share)
            {
                var userName = Settings.Default.CurrentUserName;
                // The text joins the user name, the tournament title and the invitation code,
                // separated by line breaks.
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                {
                    Text = userName + " " + AppResources.ShareMessageStart + " " + item.Title + "! \r\n" +
                           AppResources.ShareMessageJointWithCode + "\r\n " + item.TournamentInvitationCode + "\r\n\r\n" +
                           AppResources.ShareMessageDownload,
                    Title = AppResources.ShareMessagTitle + " " + userName
                });
            }
        }
    }
}
