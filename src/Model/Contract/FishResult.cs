/*
 * Serializable contract holding an integer result for one FishType; both members are data members.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class FishResult
    {
        [DataMember]
        public int Result { get; set; }
        [DataMember]
        public FishType FishType { get; set; }
    }
}
