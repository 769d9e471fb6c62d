namespace AlsaNex.Model.Contract
{
    /// <summary>
    /// Class for TournamentTypeItem
    /// </summary>
    public class TournamentTypeItem
    {
        public TournamentType Tournamenttype { get; set; }
        public string Description { get; set; }
    }
}
