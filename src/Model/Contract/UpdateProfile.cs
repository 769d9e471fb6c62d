/*
 * Serializable profile update carrying first and last name, email, and profile image bytes
 * together with that image's file name as separate members.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class UpdateProfile
    {
        [DataMember]
        public string Firstname { get; set; }
        [DataMember]
        public string Lastname { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public byte[] ProfileImage { get; set; }
        [DataMember]
        public string ProfileImageFileName { get; set; }
    }
}
