/*
 * Serializable request carrying only the email address for a password reset.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class ResetPassword
    {
        [DataMember]
        public string Email { get; set; }
    }
}
