using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuEditTournamentView : ContentPage
    {
        private readonly MenuEditTournamentViewModel _viewModel;

        public MenuEditTournamentView()
        {
            _viewModel = new MenuEditTournamentViewModel(Navigation);
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded on every appearance, so a name changed on the settings page shows on return.
            await _viewModel.LoadAsync();
        }
    }
}
