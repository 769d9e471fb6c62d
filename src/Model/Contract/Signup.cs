using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    /// <summary>
    /// A new account from the sign-up form.
    /// </summary>
    [DataContract]
    public class Signup
    {
        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string Lastname { get; set; }
    }
}
