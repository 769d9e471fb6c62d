/*
 * Base for tournament screens. It holds the tournament and offers a register-catch command that
 * sends "ShowRegisterCatch" with the tournament's Id.
 */
using System.Windows.Input;
using AlsaNex.Model;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel.Tournament
{
    public class TournamentBaseViewModel : BindableViewModel
    {
        private readonly TournamentItem _tournamentItem;
        private ICommand _registerCatchCommand;

        public TournamentBaseViewModel(TournamentItem tournamentItem)
        {
            _tournamentItem = tournamentItem;
        }

        public ICommand RegisterCatchCommand => _registerCatchCommand ?? (_registerCatchCommand = new Command(RegisterCatch));
        public TournamentItem Tournament => _tournamentItem;

        public bool ShowAddCatch => !_tournamentItem.IsClosed;

        void RegisterCatch()
        {
            // Checked again here because ShowAddCatch only hides the button; the command can still
            // be run while the tournament is closed.
            if (_tournamentItem.IsClosed)
                return;

            MessagingCenter.Send(this, "ShowRegisterCatch", _tournamentItem.Id);
        }
    }
}
