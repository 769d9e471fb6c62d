/*
 * Shows one participant's top catches in a tournament, together with their placing. The
 * constructor stores the service, tournament and standing item and copies the tournament title.
 * OnAppearingAsync and RefreshCommand both run Refresh, which fetches the catcher's top fishes,
 * pairs each with its participant for profile data, and replaces TopFishlist. DisplayEmptyResult
 * combines the empty and locked flags. Selecting a catch sends "ShowDetailPage" with the
 * tournament and that catch.
 */
using AlsaNex.Common.Language;
using AlsaNex.Common.Types;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Repository;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlsaNex.ViewModel.Tournament
{
    public class UserDetailViewModel : TournamentBaseViewModel
    {
        private readonly ICatchService _catchService;
        private ICommand _refreshCommand;
        private bool _showEmptyResult;
        private bool _showLockedResult;
        private StandingItem _standingItem;
        private TournamentItem _tournamentItem;
        private string _title;
        private string _selectedImageUrl;
        private LatestItem _selectedCatch;

        public SmartCollection<LatestItem> TopFishlist { get; set; }

        /// <summary>
        /// A selection opens the catch's detail page and is then reset, as in the latest list.
        /// </summary>
        public LatestItem SelectedCatch
        {
            get => _selectedCatch;
            set
            {
                _selectedCatch = value;
                if (value != null)
                {
                    MessagingCenter.Send(this, "ShowDetailPage", new Tuple<TournamentItem, LatestItem>(TournamentItem, value));
                    // The nested call with null skips the message branch, so the setter does not
                    // recurse further. Both calls raise notification, and the same catch can be
                    // selected again.
                    SelectedCatch = null;
                }
                OnPropertyChanged(nameof(SelectedCatch));
            }
        }
        public UserDetailViewModel(ICatchService catchService, TournamentItem tournamentModel, StandingItem standingItem) : base(tournamentModel)
        {
            _catchService = catchService;
            TournamentItem = tournamentModel;
            StandingItem = standingItem;
            TopFishlist = new SmartCollection<LatestItem>();
            Title = tournamentModel.Title;
        }

        public async Task OnAppearingAsync()
        {
            await Refresh();
        }

        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(async () => { await Refresh(); }));

        /// <summary>
        /// Both flags feed this value, so each of their setters notifies it.
        /// </summary>
        public bool DisplayEmptyResult => ShowEmptyResult && !ShowLockedResult;

        public bool ShowEmptyResult
        {
            get => _showEmptyResult;
            set
            {
                _showEmptyResult = value;
                OnPropertyChanged(nameof(ShowEmptyResult));
                OnPropertyChanged("ShowListview");
                OnPropertyChanged(nameof(DisplayEmptyResult));
            }
        }

        public bool ShowLockedResult
        {
            get => _showLockedResult;
            set
            {
                _showLockedResult = value;
                OnPropertyChanged(nameof(ShowLockedResult));
                OnPropertyChanged("ShowListview");
                OnPropertyChanged(nameof(DisplayEmptyResult));
            }
        }

        public string HeadlineTopCatches => PlatformCulture.GetTranslation("TopCatchesHeadline").ToUpper();

        public string HeadlineResult => PlatformCulture.GetTranslation("ChallengeResultHeadline").ToUpper();

        /// <summary>
        /// A placing of 0 or less shows "-" with no count; placing 3 in a 12-person tournament
        /// shows "#3" and "(12)".
        /// </summary>
        public string Placing => StandingItem.CurrentPlacing <= 0 ? "-" : $"#{StandingItem.CurrentPlacing}";

        public string NumberOfParticipants => StandingItem.CurrentPlacing <= 0 ? "" : $"({TournamentItem.NumberOfParticipant})";

        public StandingItem StandingItem
        {
            get => _standingItem;
            set
            {
                _standingItem = value;
                OnPropertyChanged(nameof(StandingItem));
            }
        }
        
        public TournamentItem TournamentItem
        {
            get => _tournamentItem;
            set
            {
                _tournamentItem = value;
                OnPropertyChanged(nameof(TournamentItem));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string SelectedImageUrl
        {
            get => _selectedImageUrl;
            set
            {
                _selectedImageUrl = value;
                OnPropertyChanged(nameof(SelectedImageUrl));
                OnPropertyChanged("SelectedImageHeight");
                OnPropertyChanged(nameof(ShowImagePopup));
            }
        }

        public int PopUpImageHeight
        {
            get
            {
                // Android adds 50 to the screen size, so a 400-wide screen gives 450.
                var extra = Device.RuntimePlatform == Device.Android ? 50 : 0;
                return (int)App.ScreenHeight + extra;
            }
        }

        public int PopUpImageWidth
        {
            get
            {
                var extra = Device.RuntimePlatform == Device.Android ? 50 : 0;
                return (int)App.ScreenWidth + extra;
            }
        }

        public bool ShowImagePopup => !string.IsNullOrEmpty(SelectedImageUrl);

        public bool SelectedImageIsLandscape { get; set; }

        /// <summary>
        /// Landscape images are turned 90 degrees; portrait images are not rotated.
        /// </summary>
        public int PopupRotationDegree
        {
            get
            {
                if (!SelectedImageIsLandscape)
                    return 0;

                return 90;
            }
        }

        public async Task Refresh()
        {
            // Skips a refresh while one is running, so the appearing refresh and the pull refresh
            // cannot overlap.
            if (IsBusy) return;

            IsBusy = true;

            var topCatches = await _catchService.GetUserTopFishes(TournamentItem.Id, StandingItem.CatcherId);

            var items = new List<LatestItem>();
            
            foreach (var fish in topCatches)
            {
                // No matching participant gives null, and the ?. passes null for the Facebook id
                // and profile image.
                var catcher = TournamentItem.Participants.FirstOrDefault(p => p.UserId == fish.UserId);
                items.Add(new LatestItem(fish, false, TournamentItem.PublicPositions, catcher?.FacebookUserId, catcher?.CustomProfileImage, TournamentItem.AdminUserId));
            }

            // The new items are built before clearing, so the old list stays visible while the
            // service call is awaited.
            TopFishlist.Clear();
            TopFishlist.AddRange(items);

            // Set after the list is replaced, so an empty fetch shows the empty state.
            ShowEmptyResult = !TopFishlist.Any();

            IsBusy = false;
        }
    }
}
