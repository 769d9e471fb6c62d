/*
 * Serializable input for editing a catch; it has the same catch fields as the registration input
 * and adds HasImage1 and HasImage2 flags beside each image's bytes and dimensions.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class UpdateCatchModel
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
        [DataMember]
        public bool HasValidPosition { get; set; }
        [DataMember]
        public byte[] Image { get; set; }
        [DataMember]
        public int? ImageHeight { get; set; }
        [DataMember]
        public int? ImageWidth { get; set; }
        /// <summary>
        /// Carried as its own member next to the Image bytes, so whether the first image exists is
        /// sent explicitly and not only through Image being null.
        /// </summary>
        [DataMember]
        public bool HasImage1 { get; set; }
        [DataMember]
        public byte[] Image2 { get; set; }
        [DataMember]
        public int? Image2Height { get; set; }
        [DataMember]
        public int? Image2Width { get; set; }
        /// <summary>
        /// Flag for the second image, paired with Image2 the same way HasImage1 is paired with
        /// Image.
        /// </summary>
        [DataMember]
        public bool HasImage2 { get; set; }
    }
}
