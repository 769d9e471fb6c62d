/*
 * Settings page for one tournament, chosen by id. The view model is set before InitializeComponent
 * so the bindings find it, and the tournament is loaded once.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingEditTournamentView : ContentPage
    {
        private readonly SettingEditTournamentViewModel _viewModel;
        private bool _firstLoad = true;

        public SettingEditTournamentView(int tournamentId)
        {
            _viewModel = new SettingEditTournamentViewModel(tournamentId, Navigation);
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Loads on the first appearance only, so returning to the page keeps the edits.
            if (_firstLoad)
            {
                // Cleared before the await, so an appearance while the load is still running does
                // not start a second load.
                _firstLoad = false;
                await _viewModel.LoadTournament();
            }

            base.OnAppearing();
        }
    }
}
