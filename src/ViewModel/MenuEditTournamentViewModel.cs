/*
 * Lists the tournaments the user can edit. It fetches all of the user's tournaments, maps them
 * with PersonalViewModel's shared mapping and keeps those marked editable. Setting
 * SelectedTournament pushes the settings page for that tournament's id. The view calls LoadAsync
 * on each appearance, and each call replaces the whole collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Model;
using AlsaNex.Repository;
using AlsaNex.View;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The tournaments the current user administers; a row opens the tournament's settings page.
    /// </summary>
    public class MenuEditTournamentViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private readonly INavigation _navigation;
        private ObservableCollection<TournamentItem> _tournaments = new ObservableCollection<TournamentItem>();

        public MenuEditTournamentViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _catchService = new CatchService();
        }

        public ObservableCollection<TournamentItem> Tournaments
        {
            get => _tournaments;
            set { _tournaments = value; OnPropertyChanged(nameof(Tournaments)); }
        }

        /// <summary>
        /// Always reads null, so the same row can be tapped again after coming back.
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
                // The push is not awaited, so the setter returns at once.
                _navigation.PushAsync(new SettingEditTournamentView(value.Id));
            }
        }

        public async Task LoadAsync()
        {
            IsBusy = true;
            // Passes false where the home page passes the filter-out-closed setting, so this list
            // does not follow that setting.
            var tournaments = await _catchService.GetUserTournamentAsync(false);
            // A null result counts as an empty list, so a failed call shows no rows. The new-catch
            // count is passed as 0.
            Tournaments = new ObservableCollection<TournamentItem>((tournaments ?? Enumerable.Empty<Model.Contract.Tournament>())
                .Select(t => PersonalViewModel.ToTournamentItem(t, 0))
                .Where(t => t.IsPossibleToEdit));
            IsBusy = false;
        }
    }
}
