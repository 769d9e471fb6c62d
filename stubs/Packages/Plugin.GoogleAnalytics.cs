// Stand-in for the Plugin.GoogleAnalytics package: nothing is sent anywhere. Current and Tracker are never
// null and never throw, also when InitTracker was not called.
namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();
        public TrackerConfig Config { get; } = new TrackerConfig();
        public Tracker Tracker { get; } = new Tracker();
        public void InitTracker() { }
    }

    public class TrackerConfig
    {
        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }

    public class Tracker
    {
        public void SendView(string viewName) { }
        public void SendEvent(string category, string action) { }
    }
}
