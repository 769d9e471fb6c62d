using System.Windows.Input;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The flyout menu: each row sends the message MasterView listens to, so the detail page
    /// changes there.
    /// </summary>
    public class MenuViewModel : BindableViewModel
    {
        public MenuViewModel(INavigation navigation)
        {
            HomeCommand = new Command(() => MessagingCenter.Send(this, "MenuHome"));
            CreateTournamentCommand = new Command(() => MessagingCenter.Send(this, "CreateTournament"));
            JoinTournamentCommand = new Command(() => MessagingCenter.Send(this, "JoinTournament"));
            EditTournamentCommand = new Command(() => MessagingCenter.Send(this, "MenuEditTournament"));
        }

        public ICommand HomeCommand { get; }

        public ICommand CreateTournamentCommand { get; }

        public ICommand JoinTournamentCommand { get; }

        public ICommand EditTournamentCommand { get; }

        /// <summary>
        /// App listens for this sender type and clears the stored login.
        /// </summary>
        public void Logout()
        {
            MessagingCenter.Send(this, "Logout");
        }
    }
}
