using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    /// <summary>
    /// A species. Id 999 stands for several species, 1000 for the "-" placeholder of the create form.
    /// </summary>
    [DataContract]
    public class FishType
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
