using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    /// <summary>
    /// One participant's score in a tournament's scoreboard, as ranked by the server.
    /// </summary>
    [DataContract]
    public class StandingModel
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string Nickname { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public int Max { get; set; }

        [DataMember]
        public List<int> Top5 { get; set; }

        [DataMember]
        public List<FishResult> Top5Details { get; set; }
    }
}
