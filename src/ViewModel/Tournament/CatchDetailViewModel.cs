using AlsaNex.Model;

namespace AlsaNex.ViewModel.Tournament
{
    /// <summary>
    /// View model for the detail page of one catch; the page binds the catch through Item.
    /// </summary>
    public class CatchDetailViewModel : TournamentBaseViewModel
    {
        public CatchDetailViewModel(TournamentItem tournamentItem, LatestItem latestItem) : base(tournamentItem)
        {
            Item = latestItem;
        }

        public LatestItem Item { get; }
    }
}
