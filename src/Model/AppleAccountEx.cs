/*
 * Extends an Apple sign-in account with the raw ID token, authorization code and the user's first
 * and last names.
 */
using Xamarin.AppleSignIn;

namespace AlsaNex.Model
{
    public class AppleAccountEx : AppleAccount
    {
        public string RawIdToken { get; set; }
        public string AuthorizationCode { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
    }
}
