/*
 * Gives a tournament tab page the tournament's title and loads its participants. It uses a
 * CatchService that it creates itself.
 */
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlsaNex.ViewModel.Tournament
{
    public class TabRootViewModel : BindableViewModel
    {
        private readonly TournamentItem _tournamentModel;
        private readonly ICatchService _repository;

        public TabRootViewModel(TournamentItem tournamentModel)
        {
            _tournamentModel = tournamentModel;
            _repository = new CatchService();
        }

        public string TournamentName() => _tournamentModel.Title;

        /// <summary>
        /// Queries the service by the tournament's Id on every call; nothing is cached.
        /// </summary>
        public async Task<IEnumerable<Catcher>> GetTournamentParticipants()
        {
            return await _repository.GetTournamentParticipants(_tournamentModel.Id);
        }
    }
}
