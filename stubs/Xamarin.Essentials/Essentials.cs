// Device stand-in under the name of the Xamarin.Essentials package (the one served for netstandard throws off
// a phone). The GPS answers the position in ALSANEX_POSITION ("lat,lon", invariant culture), null when it is
// unset; Share, Launcher and Clipboard print what they were given, one line each, to standard output.
// SecureStorage stands in for the phone's keystore: a plain file a key in the app's data folder.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Lowest, Medium }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class FeatureNotSupportedException : Exception { }
    public class FeatureNotEnabledException : Exception { }
    public class PermissionException : Exception { }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var parts = Environment.GetEnvironmentVariable("ALSANEX_POSITION")?.Split(',');
            return Task.FromResult(parts?.Length != 2 ? null : new Location(
                double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Output.Print("share", request.Title + ": " + request.Text);
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => Output.Print("launcher", uri.OriginalString);
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) => Output.Print("clipboard", text);
    }

    public static class SecureStorage
    {
        static readonly object Gate = new object();

        // securestorage/KEY in ALSANEX_DATA, else beside the program, as the host keeps the app's properties.
        static string FilePath(string key) => Path.Combine(Environment.GetEnvironmentVariable("ALSANEX_DATA") is string d && d != ""
            ? d : AppContext.BaseDirectory, "securestorage", key);

        public static Task<string> GetAsync(string key)
        {
            lock (Gate) return Task.FromResult(File.Exists(FilePath(key)) ? File.ReadAllText(FilePath(key)) : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath(key)));
                File.WriteAllText(FilePath(key), value);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                if (!File.Exists(FilePath(key))) return false;
                File.Delete(FilePath(key));
                return true;
            }
        }
    }

    static class Output
    {
        // One line: line breaks in the text become spaces.
        internal static Task Print(string what, string text)
        {
            Console.WriteLine($"[{what}] " + text?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
            return Task.CompletedTask;
        }
    }
}
