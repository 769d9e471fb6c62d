/*
 * Contract for Apple sign-in: handling a callback URL and running the sign-in flow.
 */
using System.Threading.Tasks;
using AlsaNex.Model;

namespace AlsaNex.Repository
{
    public interface IAppleSignInService
    {
        bool Callback(string url);
        Task<AppleAccountEx> SignInAsync();
    }
}
