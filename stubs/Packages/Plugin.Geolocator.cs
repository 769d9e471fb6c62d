// Stand-in for the Plugin.Geolocator package: the position is the one the environment variable
// ALSANEX_POSITION gives as "lat,lon" (invariant culture), null when it is unset.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Geolocator();

        class Geolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; }

            /// <summary>
            /// The timeout, token, heading flag and DesiredAccuracy are all ignored here, so the
            /// call never waits or cancels, unlike the plugin, which honours them.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var parts = Environment.GetEnvironmentVariable("ALSANEX_POSITION")?.Split(',');
                return Task.FromResult(parts?.Length != 2 ? null : new Position(
                    double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
            }
        }
    }
}
