/*
 * Builds the standings list for one tournament. RefreshStanding runs on appearing and from the
 * refresh command. It fetches the placings from ICatchService, numbers them in the order returned
 * and then adds every participant without a placing. Each row also carries the gap between its
 * best value and the highest Max among the placings. Row taps and the popup menu are passed on
 * through MessagingCenter with this view model as sender.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Types;
using AlsaNex.Model;
using System.Windows.Input;
using System.Collections.ObjectModel;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;

namespace AlsaNex.ViewModel.Tournament
{
    public class StandingsViewModel : TournamentBaseViewModel
    {
        private readonly TournamentItem _tournamentModel;
        private readonly ICatchService _catchService;

        public StandingsViewModel(TournamentItem tournamentModel, ICatchService catchService) : base(tournamentModel)
        {
            _tournamentModel = tournamentModel;
            _catchService = catchService;

            ResultList = new SmartCollection<StandingItem>();
        }

        public SmartCollection<StandingItem> ResultList { get; set; }

        public ObservableCollection<StandingItem> ResultPairList { get; set; }

        public async Task OnAppearingAsync()
        {
            await RefreshStanding();
        }

        StandingItem _selectedCatcher;
        public StandingItem SelectedCatcher
        {
            get => _selectedCatcher;
            set
            {
                // Clearing stores null silently; choosing a row opens the catcher page, which
                // resets this to null before the notice, so the list loses its selection.
                if (value == null)
                {
                    _selectedCatcher = value;
                }
                else
                {
                    _selectedCatcher = value;
                    ShowCatcherDetailPage(_selectedCatcher);
                    OnPropertyChanged("SelectedCatcher");
                }
            }
        }

        public void ShowCatcherDetailPage(StandingItem item)
        {
            MessagingCenter.Send(this, "ShowDetailCatcherPage", new Tuple<TournamentItem, StandingItem>(_tournamentModel, item));

            SelectedCatcher = null;
        }

        /// <summary>
        /// Only aggregated tournament types show the top-fish description.
        /// </summary>
        public bool ShowTopFishDescription => _tournamentModel.TournamentType.IsAggregatedTournament();

        public string FishTypeName => $"{_tournamentModel.TournamentFishType.ToLocalFishname().ToUpper()}" + " | " + _tournamentModel.TournamenttypeName.ToUpper();

        bool _showEmptyResult;
        public bool ShowEmptyResult
        {
            get => _showEmptyResult;
            set
            {
                _showEmptyResult = value;
                OnPropertyChanged("ShowEmptyResult");
            }
        }

        private string _adUnitId;
        public string AdId
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    return "<ADMOB_IOS_STANDINGS_AD_UNIT_ID>";
                }

                if (Device.OS == TargetPlatform.Android)
                {
                    return "<ADMOB_ANDROID_STANDINGS_AD_UNIT_ID>";
                }

                return string.Empty;
            }
            set => _adUnitId = value;
        }

        public string RefreshIcon => IconFontsSegoe.Refresh;

        ICommand _refreshCommand;

        public ICommand RefreshCommand
        {
            get
            {

                return _refreshCommand ?? (_refreshCommand = new Xamarin.Forms.Command(async () =>
                        {
                            await RefreshStanding();
                        }));
            }
        }

        public bool ShowAd => Settings.Default.ShowAds;

        ICommand _showPopupMenuCommand;
        public ICommand ShowPopupMenuCommand => _showPopupMenuCommand ?? (_showPopupMenuCommand = new Xamarin.Forms.Command((item) =>
        {
            var standingItem = item as StandingItem;

            MessagingCenter.Send(this, "ShowStandingPopupMenu", standingItem);
        }));

        async Task RefreshStanding()
        {
            IsBusy = true;

            // Listed once, because Max, the loop and the Any lookups below each read the placings.
            var placings = (await _catchService.GetStandingAsync(_tournamentModel.Id)).ToList();

            ResultList.Clear();

            var standings = new List<StandingItem>();
            var placeNumber = 1;

            // The highest Max across placings, or 0 when there are none; a row's gap is its Max
            // minus this, so 4200 against a leader of 5000 gives -800.
            var leaderMax = placings.Any() ? placings.Max(item => item.Max) : 0;

            foreach (var placing in placings)
            {
                // A catcher who joined after the participants were loaded is not among them.
                var catcher = _tournamentModel.Participants.FirstOrDefault(p => p.UserId == placing.UserId);

                // Places follow the service's order, 1 for the first placing, 2 for the next and
                // so on; a missing participant record gives Facebook id 0 and no custom image.
                standings.Add(new StandingItem(placing.Nickname, placing.Count, placing.Max, placeNumber, _tournamentModel.TournamentType, catcher?.FacebookUserId ?? 0, _tournamentModel.FishTypeName,catcher?.CustomProfileImage, placing.Top5, placing.UserId, placing.Max - leaderMax, placing.Top5Details, _tournamentModel.IsMultipleSpecies));

                placeNumber++;
            }

            // Participants without any placing follow, sorted by nickname, with -1 as count, max
            // and place, empty top lists and a gap of minus leaderMax.
            foreach (var item in _tournamentModel.Participants.OrderBy(i => i.ToNickname()))
            {
                if (placings.Any(r => r.UserId == item.UserId))
                {
                    continue;
                }

                var catcher = _tournamentModel.Participants.FirstOrDefault(p => p.UserId == item.UserId);

                standings.Add(new StandingItem(item.ToNickname(), -1, -1, -1, _tournamentModel.TournamentType, catcher.FacebookUserId, _tournamentModel.FishTypeName, catcher.CustomProfileImage, new List<int>(), catcher.UserId, 0 - leaderMax, new List<FishResult>(), _tournamentModel.IsMultipleSpecies));
                placeNumber++;
            }

            // Rows reach ResultList only after both passes, into the list cleared above.
            ResultList.AddRange(standings);

            // ShowTopFishDescription is announced again after each load.
            OnPropertyChanged("ShowTopFishDescription");

            IsBusy = false;
        }
    }
}
