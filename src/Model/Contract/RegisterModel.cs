/*
 * Serializable input for registering a catch: species, optional weight and length, two text
 * fields, an optional position and up to two images, each with optional pixel dimensions.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class RegisterModel
    {
        [DataMember]
        public FishType FishType { get; set; }
        [DataMember]
        public int? WeightGrams { get; set; }
        [DataMember]
        public int? LengthCentimeters { get; set; }
        [DataMember]
        public string Bete { get; set; }
        [DataMember]
        public string Note { get; set; }
        [DataMember]
        public double? Lat { get; set; }
        [DataMember]
        public double? Long { get; set; }
        /// <summary>
        /// Sent as its own flag beside Lat and Long; nothing in this type ties it to whether the
        /// nullable coordinates hold values.
        /// </summary>
        [DataMember]
        public bool HasValidPosition { get; set; }
        /// <summary>
        /// Raw bytes of the first image; ImageHeight and ImageWidth describe this array and can be
        /// null.
        /// </summary>
        [DataMember]
        public byte[] Image { get; set; }
        [DataMember]
        public int? ImageHeight { get; set; }
        [DataMember]
        public int? ImageWidth { get; set; }

        [DataMember]
        public byte[] Image2 { get; set; }
        [DataMember]
        public int? Image2Height { get; set; }
        [DataMember]
        public int? Image2Width { get; set; }
    }
}
