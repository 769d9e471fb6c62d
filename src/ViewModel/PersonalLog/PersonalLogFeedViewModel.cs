/*
 * Shows the current user's personal catch log as an infinitely scrolling list, loaded 20 catches
 * at a time. It also sends messages that open the register-catch or edit-catch screens. OnLoadMore
 * works out the next page from the number of loaded items and calls GetCatches, which fetches that
 * page from the catch service, updates ShowEmptyResult and maps each catch to a
 * PersonalLogFeedItem. RefreshList clears the list and loads again from page 1, guarded by IsBusy.
 * Deleting is allowed only for a loaded catch that has no tournament and belongs to the current
 * user.
 */
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlsaNex.ViewModel.PersonalLog
{
    public class PersonalLogFeedViewModel : BindableViewModel
    {
        private readonly IEnumerable<CatchTournament> _catches;
        private readonly ICatchService _catchService;
        /// <summary>
        /// Used both to compute the page number in OnLoadMore and to spot a short, final page in
        /// GetCatches.
        /// </summary>
        private readonly int _pageSize = 20;

        /// <summary>
        /// Id of the last catch on the most recent short page. GetCatches compares against it to
        /// detect the same short page arriving twice; RefreshList resets it to 0.
        /// </summary>
        private int _lastCatchId;
        private ICommand _registerCatchCommand;

        private bool _showEmptyResult;
        private ICommand _refreshListCommand;
        private string _selectedImageUrl;

        public PersonalLogFeedViewModel()
        {
            _catchService = new CatchService();
            _catches = new List<CatchTournament>();
            _lastCatchId = 0;

            Items = new InfiniteScrollCollection<PersonalLogFeedItem>
            {
                OnLoadMore = async () =>
                {
                    // Integer division gives the page: 0 items loaded asks for page 1 and 40 asks
                    // for page 3. With 45 items, page 3 (items 41–45) is requested again, and
                    // GetCatches then returns nothing because the last id repeats.
                    var page = (Items.Count / _pageSize) + 1;

                    return await GetCatches(page, _pageSize);
                }
            };


        }

        public ICommand RegisterCatchCommand => _registerCatchCommand ?? (_registerCatchCommand = new Command(RegisterCatch));

        private void RegisterCatch()
        {
            // Sends -1 where TournamentBaseViewModel sends the tournament's Id.
            MessagingCenter.Send(this, "ShowRegisterCatch", -1);
        }

        public void EditCatch(int id)
        {
            MessagingCenter.Send(this, "EditCatch", id);
        }

        public bool ShowEmptyResult
        {
            get => _showEmptyResult;
            set
            {
                _showEmptyResult = value;
                OnPropertyChanged(nameof(ShowEmptyResult));
                OnPropertyChanged(nameof(HasCatches));
            }
        }

        /// <summary>
        /// Always the inverse of ShowEmptyResult; the ShowEmptyResult setter raises change
        /// notification for both.
        /// </summary>
        public bool HasCatches => !ShowEmptyResult;

        public ICommand RefreshlistCommand => _refreshListCommand ?? (_refreshListCommand = new Command(async () => { await RefreshList(); }));

        public int PopUpImageHeight
        {
            get
            {
                // Android adds 50 to the screen size, so a 700-high screen gives 750.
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
                OnPropertyChanged(nameof(SelectedImageUrl));
                // SelectedImageHeight depends on SelectedImageIsLandscape, whose setter raises no
                // notification. Set the landscape flag before the URL so the height read here is
                // the right one.
                OnPropertyChanged(nameof(SelectedImageHeight));
                OnPropertyChanged(nameof(ShowImagePopup));
            }
        }

        public bool SelectedImageIsLandscape { get; set; }

        public InfiniteScrollCollection<PersonalLogFeedItem> Items { get; }

        public async Task Init()
        {
            await RefreshList();
        }

        public async Task RefreshList()
        {
            // Skips a refresh while another refresh or a delete is running.
            if (IsBusy) return;
            IsBusy = true;
            // Reset so that a short first page after a refresh is not taken for a repeat of the
            // old last page.
            _lastCatchId = 0;

            Items.Clear();
            await Items.LoadMoreAsync();

            IsBusy = false;
        }

        public async Task<bool> DeleteCatch(int catchId)
        {
            IsBusy = true;
            // SingleOrDefault looks only at loaded items and throws if two of them share the id.
            var catchItem = Items.SingleOrDefault(c => c.CatchItem.Catch.Id == catchId);
            // Tournament catches and catches that are not loaded return false without calling the
            // service.
            if (catchItem == null || catchItem.TournamentId != null)
            {
                IsBusy = false;
                return false;
            }

            if (catchItem.CatchItem.Catch.UserId != Common.Settings.Default.CurrentUserId) // Check for MyCatch Owner
            {
                IsBusy = false;
                return false;
            }

            // The list is not changed here; the loaded item stays until the next refresh.
            var result = await _catchService.DeleteCatch(catchId);
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// Applies the same three checks as DeleteCatch without calling the service or touching
        /// IsBusy.
        /// </summary>
        public bool IsPossibleToDeleteCatch(int catchId)
        {
            var catchItem = Items.SingleOrDefault(c => c.CatchItem.Catch.Id == catchId);
            return catchItem != null && catchItem.TournamentId == null && catchItem.CatchItem.Catch.UserId == Common.Settings.Default.CurrentUserId;
        }

        public int SelectedImageHeight
        {
            get
            {
                // Tablets give 200 for landscape and 400 for portrait; other idioms give 400 and
                // 800.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (SelectedImageIsLandscape)
                        return 200;

                    return 400;
                }

                if (SelectedImageIsLandscape)
                    return 400;
                return 800;
            }
        }

        private async Task<IEnumerable<PersonalLogFeedItem>> GetCatches(int page, int pageSize)
        {

            var result = await _catchService.GetUserLog(page, pageSize);

            // The empty state shows only when page 1 returns nothing; an empty later page leaves
            // the loaded items visible.
            ShowEmptyResult = page == 1 && !result.Any();


            // Only a short page, with fewer than 20 items, is checked for a repeat. When its last
            // id equals _lastCatchId, nothing is returned, so the scroll stops adding duplicates.
            if (result.Any() && result.Count() < _pageSize)
            {
                var latestCatchId = result.Last().Catch.Id;
                if (latestCatchId == _lastCatchId)
                {
                    return Enumerable.Empty<PersonalLogFeedItem>();
                }

                _lastCatchId = latestCatchId;
            }

            return result.Select(item =>
                new PersonalLogFeedItem
                {
                    Bait = item.Catch.Bait,
                    CatchNote = item.Catch.Note,
                    ImageUrl = item.Catch.Image,
                    Length = item.Catch.Length,
                    Weight = item.Catch.Weight,
                    TournamentDescription = item.TournamentDescription ?? string.Empty,
                    TournamentId = item.TournamentId,
                    CatchItem = item,
                    ImageHeight = item.Catch.ImageHeight,
                    ImageWidth = item.Catch.ImageWidth

                });
        }
    }
}
