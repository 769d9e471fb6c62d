/*
 * Backs the tournament's latest-catches list. It pages catches from ICatchService into an
 * InfiniteScrollCollection and marks those registered after the saved last-seen time as new. It
 * uses the current user id, the admin id and the tournament's closed and locked flags to decide
 * which catch actions the user may take. RefreshLatest is the entry point for a reload: it resets
 * the paging state and lets the collection's OnLoadMore call GetLatestCatches, which also sets the
 * empty-result flag and moves the saved last-seen time. Navigation and popups are sent through
 * MessagingCenter with this view model as sender, and delete, disqualify and edit first clear a
 * cached entry keyed by the tournament id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Common.Extensions;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlsaNex.ViewModel.Tournament
{
    public class LatestCatchViewModel : TournamentBaseViewModel
    {
        /// <summary>
        /// Rows per requested page; OnLoadMore derives the page number from it, and
        /// GetLatestCatches treats a shorter result as the final page.
        /// </summary>
        private readonly int _pageSize = 20;
        private readonly ICatchService _catchService;

        /// <summary>
        /// Id of the last catch in the most recent short page; GetLatestCatches uses it to
        /// recognise a repeated final page, and RefreshLatest resets it to 0.
        /// </summary>
        private int _lastCatchId;
        /// <summary>
        /// Last-seen time read at page 1 of a load and reused for the later pages, because page 1
        /// overwrites the saved setting.
        /// </summary>
        private DateTime? _lastUpdatedItem;

        ObservableCollection<ImageCollectionModel> _selectedImageCollection = new ObservableCollection<ImageCollectionModel>();

        private string _title;

        private bool _showEmptyResult;

        private ICommand _showPopupMenuCommand;
        private bool _showLockedResult;

        public TournamentItem TournamentModel { get; }

        LatestItem _selectedCatch;

        ICommand _refreshCommand;
        ICommand _likeCommand;
        ICommand _showTournamentInfoCommand;
        private string _selectedImageUrl;

        public LatestCatchViewModel(TournamentItem tournamentModel, ICatchService catchService) : base(tournamentModel)
        {
            Title = tournamentModel.Title;
            TournamentModel = tournamentModel;
            _catchService = catchService;
            _lastCatchId = 0;

            Items = new InfiniteScrollCollection<LatestItem>
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    var page = Items.Count / _pageSize;

                    return await GetLatestCatches(page + 1, _pageSize);
                }
            };
        }

        public InfiniteScrollCollection<LatestItem> Items { get; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// A user may delete a catch loaded in Items that is their own while the tournament is not
        /// closed; the admin may delete any id, even one not loaded into Items.
        /// </summary>
        public bool IsPossibleToDeleteCatch(int latestItemId)
        {
            var latestItem = Items.FirstOrDefault(c => c.Id == latestItemId);

            //User can delete his own catch on open competitions
            if (latestItem?.CatchItem?.UserId == Settings.Default.CurrentUserId &&
                !TournamentModel.IsClosed)
            {
                return true;
            }

            //Admin can delete all catches on competition
            if (TournamentModel.AdminUserId == Settings.Default.CurrentUserId)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Follows the same rule as IsPossibleToDeleteCatch: the user's own catch on an open
        /// tournament, or any catch for the admin.
        /// </summary>
        public bool IsPossibleToEditCatch(int latestItemId)
        {
            var latestItem = Items.FirstOrDefault(c => c.Id == latestItemId);

            if (latestItem?.CatchItem?.UserId == Settings.Default.CurrentUserId &&
                !TournamentModel.IsClosed)
            {
                return true;
            }

            if (TournamentModel.AdminUserId == Settings.Default.CurrentUserId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the admin, and only for a loaded catch not yet disqualified;
        /// IsPossibleToUnDisqualifyCatch mirrors it, so at most one of the two is true for a given
        /// item.
        /// </summary>
        public bool IsPossibleToDisqualifyCatch(int latestItemId)
        {
            var latestItem = Items.FirstOrDefault(c => c.Id == latestItemId);

            if (TournamentModel.AdminUserId == Settings.Default.CurrentUserId)
            {
                if (latestItem?.CatchItem != null && !latestItem.CatchItem.Disqualified)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPossibleToUnDisqualifyCatch(int latestItemId)
        {
            var latestItem = Items.FirstOrDefault(c => c.Id == latestItemId);

            if (TournamentModel.AdminUserId == Settings.Default.CurrentUserId)
            {
                if (latestItem?.CatchItem != null && latestItem.CatchItem.Disqualified)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Joins the localised fish name and the tournament type name, both upper-cased, with " | "
        /// between them.
        /// </summary>
        public string FishTypeName => $"{TournamentModel.TournamentFishType.ToLocalFishname().ToUpper()}" + " | " + TournamentModel.TournamenttypeName.ToUpper();

        public ObservableCollection<Xamarin.Forms.Maps.Pin> MapList { get; set; }

        /// <summary>
        /// True only when the empty state applies and the locked state is not shown, so the locked
        /// message wins when both flags are set.
        /// </summary>
        public bool DisplayEmptyResult => ShowEmptyResult && !ShowLockedResult;

        public bool ShowEmptyResult
        {
            get => _showEmptyResult;
            set
            {
                _showEmptyResult = value;
                // ShowListview and DisplayEmptyResult are computed from this flag and
                // ShowLockedResult, so they are announced too.
                OnPropertyChanged("ShowEmptyResult");
                OnPropertyChanged("ShowListview");
                OnPropertyChanged("DisplayEmptyResult");
            }
        }

        public void ClearReloadCache()
        {
            // Removes the AppCache entry keyed latestview_ plus the tournament id; delete,
            // disqualify and edit call this before they act.
            AppCache.Instance.Delete($"latestview_{TournamentModel.Id}");
        }

        /// <summary>
        /// Receives the tapped row as the command parameter; a parameter that is not a LatestItem
        /// is sent on as null.
        /// </summary>
        public ICommand ShowPopupMenuCommand => _showPopupMenuCommand ?? (_showPopupMenuCommand = new Xamarin.Forms.Command((item) =>
        {
            var latestItem = item as LatestItem;

            MessagingCenter.Send(this, "ShowLatestPopupMenu", latestItem);
        }));

        public bool ShowLockedResult
        {
            get => _showLockedResult;
            set
            {
                _showLockedResult = value;
                OnPropertyChanged("ShowLockedResult");
                OnPropertyChanged("ShowListview");
                OnPropertyChanged("DisplayEmptyResult");
            }
        }

        public bool ShowListview => !ShowEmptyResult && !ShowLockedResult;

        public string RefreshIcon => IconFontsSegoe.Refresh;

        public LatestItem SelectedCatch
        {
            get => _selectedCatch;
            set
            {
                // Clearing stores null without a change notice. Choosing an item opens the detail
                // page, and ShowDetailPage sets this property back to null, so the notice raised
                // afterwards reports null and the list drops its selection.
                if (value == null)
                {
                    _selectedCatch = value;
                }
                else
                {
                    _selectedCatch = value;
                    ShowDetailPage(_selectedCatch);
                    OnPropertyChanged("SelectedCatch");
                }
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new Xamarin.Forms.Command(async () =>
                    {
                        await RefreshLatest();
                    }));
            }
        }

        public ICommand LikeCommand
        {
            get
            {
                return _likeCommand ?? (_likeCommand = new Xamarin.Forms.Command<LatestItem>(async (item) => { await SendLikeCommand(item); }));
            }
        }

        /// <summary>
        /// The info icon shows for the admin always, and for others only when Information or Rules
        /// is non-empty.
        /// </summary>
        public bool ShowTournamentInfoIcon
        {
            get
            {
                if (Settings.Default.CurrentUserId == TournamentModel.AdminUserId)
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(TournamentModel.Information) || !string.IsNullOrEmpty(TournamentModel.Rules))
                {
                    return true;
                }

                return false;
            }
        }
        public ICommand ShowTournamentInfoCommand => _showTournamentInfoCommand ?? (_showTournamentInfoCommand = new Xamarin.Forms.Command(ShowTournamentInformation));
        public void ShowTournamentInformation()
        {
            MessagingCenter.Send(this, "ShowTournamentInformation", TournamentModel);
        }

        public async Task SendLikeCommand(LatestItem item)
        {
            // Own catches and catches already liked are ignored, so one user adds at most one like
            // per item through this path.
            if (item.IsCurrentUserCatch || item.IsLikedByUser)
            {
                return;
            }

            // Count and flags change before the service call returns, so the row updates at once.
            item.LikeCount += 1;
            item.IsLikedByUser = true;
            item.ShowLikeCount = true;

            await _catchService.LikeCatch(item.CatchItem.Id);

        }

        public int PopUpImageHeight
        {
            get
            {
                // Android adds 50 to both popup sizes, and the screen size is truncated before the
                // add: a height of 640.7 gives 690 on Android and 640 elsewhere.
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

        public string SelectedImageUrl
        {
            get => _selectedImageUrl;
            set
            {
                _selectedImageUrl = value;
                // SelectedImageIsLandscape raises no notice, so set it before the URL for
                // SelectedImageHeight to be reread with the right orientation.
                OnPropertyChanged("SelectedImageUrl");
                OnPropertyChanged("SelectedImageHeight");
                OnPropertyChanged("ShowImagePopup");
            }
        }

        public ObservableCollection<ImageCollectionModel> SelectedImageCollection
        {
            get => _selectedImageCollection;
            set
            {
                _selectedImageCollection = value;
                OnPropertyChanged("SelectedImageCollection");
            }
        }

        public bool SelectedImageIsLandscape { get; set; }

        public int PopupRotationDegree
        {
            get
            {
                // Landscape images are turned 90 degrees in the popup; portrait ones are not
                // rotated.
                if (!SelectedImageIsLandscape)
                {
                    return 0;
                }

                return 90;
            }
        }

        public async Task<bool> DeleteCatch(int catchId)
        {
            IsBusy = true;

            var latestItem = Items.FirstOrDefault(c => c.Id == catchId);

            var isAdmin = TournamentModel.AdminUserId == Settings.Default.CurrentUserId;

            // Non-admins need the catch loaded in Items and a tournament that is not closed; the
            // admin skips both checks and deletes by id alone.
            if (!isAdmin)
            {
                //User can only delete own catch on open competitions
                if (latestItem == null || TournamentModel.IsClosed)
                {
                    IsBusy = false;
                    return false;
                }
            }

            // Only a non-admin with a non-null latestItem reaches this, because the check above
            // returned otherwise.
            if (!isAdmin && latestItem.CatchItem.UserId != Settings.Default.CurrentUserId)
            {
                //If not admin can only delete own catch
                IsBusy = false;
                return false;
            }

            ClearReloadCache();

            // Returns the service's boolean; Items is left unchanged here.
            var result = await _catchService.DeleteCatch(catchId);
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// The disqualify flag chooses between disqualifying and reinstating; only the admin
        /// reaches the service call.
        /// </summary>
        public async Task<bool> DisqualifyCatch(int catchId, bool disqualify)
        {
            IsBusy = true;

            //Only admin can disqualify catches
            if (TournamentModel.AdminUserId != Settings.Default.CurrentUserId)
            {
                IsBusy = false;
                return false;
            }

            ClearReloadCache();

            var result = await _catchService.DisqualifyCatch(catchId, disqualify);
            IsBusy = false;
            return result;
        }

        public void EditCatch(int catchId)
        {
            var latestItem = Items.FirstOrDefault(c => c.Id == catchId);

            // Non-admins may edit only their own catch that is loaded in Items.
            if (TournamentModel.AdminUserId != Settings.Default.CurrentUserId)
            {
                if (latestItem == null || latestItem.CatchItem.UserId != Settings.Default.CurrentUserId)
                {
                    return;
                }
            }

            ClearReloadCache();
            // Sends CatchItem.Id, not the row's Id, with the EditCatch message.
            MessagingCenter.Send(this, "EditCatch", latestItem.CatchItem.Id);
        }

        public async Task RefreshLatest()
        {
            // A refresh already running, or any other work that set IsBusy, makes this call return
            // at once.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            // Stores in settings the current count of catches by other users for this tournament
            // before the list is reloaded.
            var newNumberOfCatches = await _catchService.GetTournamentCatchesCountNotMe(TournamentModel.Id);
            await Settings.Default.UpdatedNumberOfCatchesLastViewed(TournamentModel.Id, newNumberOfCatches);

            // Resetting _lastCatchId and emptying Items makes OnLoadMore ask for page 1, so
            // GetLatestCatches rereads the last-seen time.
            _lastCatchId = 0;
            Items.Clear();

            await Items.LoadMoreAsync();

            // Items still load for a locked tournament; a non-admin just gets the locked state,
            // which hides the list through ShowListview.
            if (TournamentModel.IsLocked && Settings.Default.CurrentUserId != TournamentModel.AdminUserId)
            {
                ShowLockedResult = true;
            }
            else
            {
                ShowLockedResult = false;
            }

            IsBusy = false;
        }

        public bool ShowAd => Settings.Default.ShowAds;

        public void ShowDetailPage(LatestItem item)
        {
            MessagingCenter.Send(this, "ShowDetailPage", new Tuple<TournamentItem, LatestItem>(TournamentModel, item));
            // Clears the selection so tapping the same row again sets SelectedCatch anew.
            SelectedCatch = null;
        }

        public void Invalidate()
        {
            OnPropertyChanged("CatchList");
        }

        public int SelectedImageHeight
        {
            get
            {
                // Phones use 400 for portrait and 200 for landscape; other idioms use double, 800
                // and 400.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (SelectedImageIsLandscape)
                    {
                        return 200;
                    }

                    return 400;
                }
                else
                {
                    if (SelectedImageIsLandscape)
                    {
                        return 400;
                    }

                    return 800;
                }
            }
        }

        private async Task<IEnumerable<LatestItem>> GetLatestCatches(int page, int pageSize)
        {
            var catches = await _catchService.GetTournamentCatchesAsync(TournamentModel.Id, page, pageSize);
            var latestItems = new List<LatestItem>();
            var counter = 0;
            // Page 1 moves the last-seen time, so the later pages of the same load compare with
            // the time page 1 read.
            if (page == 1)
            {
                _lastUpdatedItem = Settings.Default.LastUpdatedItem;
            }

            var lastUpdatedItem = _lastUpdatedItem;
            foreach (var item in catches)
            {
                // A catch counts as new only when a last-seen time exists and its registration, in
                // local time, is later; when no time has been saved yet, nothing is marked.
                var isNew = lastUpdatedItem.HasValue &&
                            item.Registered.ToLocalTime() > lastUpdatedItem.Value;

                // A catcher who joined after the participants were loaded is not among them.
                var catcher = TournamentModel.Participants.FirstOrDefault(p => p.UserId == item.UserId);

                // An unknown catcher gives a null Facebook id and profile image.
                latestItems.Add(new LatestItem(item, isNew, TournamentModel.PublicPositions, catcher?.FacebookUserId, catcher?.CustomProfileImage, TournamentModel.AdminUserId));

                // The first catch returned for page 1 becomes the saved last-seen time for the
                // next load.
                if (page == 1 && counter == 0)
                {
                    Settings.Default.LastUpdatedItem = item.Registered.ToLocalTime();
                }

                counter++;
            }

            // Only an empty first page shows the empty state; any later page, even an empty one,
            // clears it.
            if (page == 1 && !latestItems.Any())
            {
                ShowEmptyResult = true;
            }
            else
            {
                ShowEmptyResult = false;
            }

            // A full page never updates _lastCatchId. A short page whose last catch id matches the
            // one saved from the previous short page is a repeat and yields nothing, so OnLoadMore
            // does not add the same catches twice.
            if (latestItems.Any() && latestItems.Count < _pageSize)
            {
                int newLastCatchId = latestItems.Last().CatchItem.Id;
                if (newLastCatchId == _lastCatchId)
                {
                    return Enumerable.Empty<LatestItem>();
                }

                _lastCatchId = newLastCatchId;
            }

            return latestItems;
        }
    }
}
