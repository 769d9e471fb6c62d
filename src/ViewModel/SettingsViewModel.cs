using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The settings flyout: units, storing the catch position, and which tournaments the home
    /// page lists. Changes to the list settings are sent as "SettingsChanged", so the home page
    /// reloads at once.
    /// </summary>
    public class SettingsViewModel : BindableViewModel
    {
        public SettingsViewModel()
        {
            ShowAllTournamentsCommand = new Command(async () =>
            {
                await Settings.Default.ShowAllTournaments();
                MessagingCenter.Send(this, "SettingsChanged");
            });
        }

        public bool UseImperialUnits
        {
            get => Settings.Default.UseImperialUnits == true;
            set { Settings.Default.UseImperialUnits = value; OnPropertyChanged(nameof(UseImperialUnits)); }
        }

        public bool AllowPosition
        {
            get => Settings.Default.AllowPosition;
            set { Settings.Default.AllowPosition = value; OnPropertyChanged(nameof(AllowPosition)); }
        }

        public bool FilterOutClosedTournaments
        {
            get => Settings.Default.FilterOutClosedTournaments;
            set
            {
                Settings.Default.FilterOutClosedTournaments = value;
                OnPropertyChanged(nameof(FilterOutClosedTournaments));
                MessagingCenter.Send(this, "SettingsChanged");
            }
        }

        public ICommand ShowAllTournamentsCommand { get; }
    }
}
