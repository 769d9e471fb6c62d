/*
 * Summarises one catcher's catches as a count with whole-number average weight and length,
 * alongside the catcher's profile.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class CatcherStats
    {
        [DataMember]
        public Catcher Catcher { get; set; }

        [DataMember]
        public int FishCount { get; set; }

        [DataMember]
        public int AvgWeight { get; set; }

        [DataMember]
        public int AvgLength { get; set; }
    }
}
