/*
 * Offers two ways to read the device location. One goes through Xamarin.Essentials Geolocation;
 * the other goes through the Geolocator plugin after a permission check. Each uses a 20-second
 * timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlsaNex.Model.Contract;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace AlsaNex.Common.Helpers
{
    public class LocationHelper : ILocationHelper
    {
        public async Task<Location> GetLocationAsync(GeolocationAccuracy accuracy)
        {
            // Every exception, whether the feature is unsupported, disabled, denied or fails
            // otherwise, becomes a null result, so callers see null instead of an error.
            try
            {
                return await Geolocation.GetLocationAsync(new GeolocationRequest
                {
                    DesiredAccuracy = accuracy,
                    Timeout = TimeSpan.FromSeconds(20)
                });
            }
            catch (FeatureNotSupportedException)
            {
                return null;
            }
            catch (FeatureNotEnabledException)
            {
                return null;
            }
            catch (PermissionException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Position> GetCurrentPosition(int desiredAccuracy)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // The outcome of the request is not checked; the position read below runs whether
                // or not permission was granted.
                await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
            }

            IGeolocator locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = desiredAccuracy;
            // No cancellation token is passed, and false leaves out the heading.
            return await locator.GetPositionAsync(TimeSpan.FromSeconds(20), default(CancellationToken?), false);
        }
    }
}
