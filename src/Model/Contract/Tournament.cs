/*
 * Serializable description of a tournament: identity, name, timing, fish type and tournament type,
 * access and invitation settings, catch counters, text content and scoreboard links. Values such
 * as Id, StartTime, EndTime and AdminUserId are nullable so they can be left empty, while counters
 * and flags such as IsLocked are plain value types.
 */
using System;
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    /// <summary>
    /// Class for Tournament
    /// </summary>
    [DataContract]
    public class Tournament
    {
        [DataMember]
        public int NumberOfParticipants { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int? Id { get; set; }

        /// <summary>
        /// Nullable, unlike IsLocked, so the closed state can be unknown as well as true or false.
        /// </summary>
        [DataMember]
        public bool? IsClosed { get; set; }

        [DataMember]
        public bool IsLocked { get; set; }

        [DataMember]
        public DateTime? StartTime { get; set; }

        [DataMember]
        public DateTime? EndTime { get; set; }

        [DataMember]
        public FishType TournamentFishType { get; set; }

        [DataMember]
        public TournamentType TournamentType { get; set; }

        [DataMember]
        public int? AdminUserId { get; set; }

        /// <summary>
        /// Guid-typed code held beside the free-text CustomInvitationCode; the two are separate
        /// members.
        /// </summary>
        [DataMember]
        public System.Guid? InvitationCode { get; set; }

        [DataMember]
        public bool CatchLocationVisible { get; set; }
        [DataMember]
        public DateTime? LastCatch { get; set; }
        [DataMember]
        public int NumberOfCatch { get; set; }
        /// <summary>
        /// Separate counter from NumberOfCatch; both are non-nullable ints.
        /// </summary>
        [DataMember]
        public int MyCatchCount { get; set; }
        [DataMember]
        public string CustomInvitationCode { get; set; }

        [DataMember]
        public string ApiKey { get; set; }

        [DataMember]
        public string Rules { get; set; }

        [DataMember]
        public string Information { get; set; }

        /// <summary>
        /// Widget code and the two URLs below are plain strings carried as separate scoreboard
        /// members.
        /// </summary>
        [DataMember]
        public string ScoreBoardWidgetCode { get; set; }
        [DataMember]
        public string ScoreBoardApiUrl { get; set; }
        [DataMember]
        public string ScoreboardPageUrl { get; set; }

        [DataMember]
        public bool IsMultipleSpecies { get; set; }

    }
}
