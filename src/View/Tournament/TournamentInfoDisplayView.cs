/*
 * Shows a compiled XAML page bound to a view model that wraps the given tournament.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlsaNex.Model;
using AlsaNex.ViewModel.Tournament;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentInfoDisplayView : ContentPage
    {
        public TournamentInfoDisplayView(TournamentItem tournament)
        {
            // Set before InitializeComponent, so the XAML bindings resolve against this view model
            // as they are created.
            BindingContext = new TournamentInfoDisplayViewModel(tournament);
            InitializeComponent();
        }
    }
}
