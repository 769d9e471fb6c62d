/*
 * Serializable request setting a new password for an email given a recovery code, which is a
 * non-nullable int.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class SetPassword
    {
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public int Recoverycode { get; set; }
        [DataMember]
        public string Password { get; set; }
    }
}
