using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.UserControls.TournamentDuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentInfoUserControl : ContentView
    {
        public TournamentInfoUserControl()
        {
            // Builds the XAML layout; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
