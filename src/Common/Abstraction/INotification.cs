/*
 * Notification setup contract offering both asynchronous and synchronous initialization entry
 * points.
 */
using System.Threading.Tasks;
using Xamarin.Forms;


namespace AlsaNex.Common.Abstraction
{
    public interface INotification
    {
        Task InitializeAsync();
        void Initialize();
    }
}
