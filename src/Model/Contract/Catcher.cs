/*
 * Describes a user account as a data contract: a numeric user id, optional Facebook and Apple
 * sign-in identities with their tokens, email and password, full name and nickname, a Facebook
 * picture URL or a custom profile image, a two-letter language name and whether ads are shown.
 * Every property is a [DataMember], so each one is included when serialized.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class Catcher
    {
        [DataMember]
        public bool ShowAd { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public long FacebookUserId { get; set; }

        [DataMember]
        public string FacebookToken { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string Lastname { get; set; }

        [DataMember]
        public string FacebookPictureUrl { get; set; }

        [DataMember]
        public string CustomProfileImage { get; set; }

        [DataMember]
        public string TwoLetterISOLanguageName { get; set; }

        [DataMember]
        public string AppleUserId { get; set; }

        [DataMember]
        public string AppleRefreshToken { get; set; }

        [DataMember]
        public string Nickname { get; set; }
    }
}
