/*
 * Serializable contract pairing a Catch with a tournament description and an optional tournament
 * id, which can be null.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class CatchTournament
    {
        [DataMember]
        public Catch Catch { get; set; }
        [DataMember]
        public string TournamentDescription { get; set; }
        [DataMember]
        public int? TournamentId { get; set; }
    }
}
