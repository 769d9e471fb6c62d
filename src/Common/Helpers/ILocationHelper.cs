/*
 * Contract for getting the device location asynchronously at a chosen accuracy.
 */
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace AlsaNex.Common.Helpers
{
    
    public interface ILocationHelper
    {
        Task<Location> GetLocationAsync(GeolocationAccuracy accuracy);
    }
}
