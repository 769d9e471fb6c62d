/*
 * Contract for a platform service that clears the app's stored cookies.
 */
using Xamarin.Forms;


namespace AlsaNex.Common.Abstraction
{
    public interface IClearCookies
    {
        void Clear();
        
    }
}
