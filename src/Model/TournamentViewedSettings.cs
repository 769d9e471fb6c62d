/*
 * Pairs a tournament id with an optional fish count.
 */
namespace AlsaNex.Model
{
    public class TournamentViewedSettings
    {
        public int TournamentId { get; set; }


        public int? FishCount { get; set; }
    }
}
