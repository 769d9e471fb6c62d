/*
 * Searches catchers as the user types. Each SearchTerm longer than two characters starts a
 * catch-service query, and its results replace SearchResultList, which raises a change
 * notification.
 */
using System.Collections.ObjectModel;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;

namespace AlsaNex.ViewModel
{
    public class SearchUserViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private ObservableCollection<Catcher> _searchResultList;
        private string _searchTerm;

        public SearchUserViewModel()
        {
            _catchService = new CatchService();
        }

        public ObservableCollection<Catcher> SearchResultList
        {
            get => _searchResultList;
            set
            {
                _searchResultList = value;
                OnPropertyChanged(nameof(SearchResultList));
            }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                _searchTerm = value;
                // Terms of one or two characters store the text but start no search and leave the
                // old results in place.
                if (_searchTerm.Length > 2)
                {
                    Search(_searchTerm);
                }
            }
        }

        /// <summary>
        /// Overlapping searches each replace the list when they finish, so the last one to complete
        /// decides what is shown.
        /// </summary>
        private async void Search(string searchTerm)
        {
            SearchResultList = new ObservableCollection<Catcher>(await _catchService.SearchCatcher(searchTerm));
        }
    }
}
