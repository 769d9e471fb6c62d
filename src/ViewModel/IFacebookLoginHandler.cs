/*
 * Contract for starting an asynchronous Facebook login.
 */
using System.Threading.Tasks;

namespace AlsaNex.ViewModel
{
    public interface IFacebookLoginHandler
    {
        Task LoginFacebookAsync();
    }
}
