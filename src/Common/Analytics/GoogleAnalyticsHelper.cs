/*
 * Sends screen views and events to Google Analytics through the plugin's shared tracker. Init has
 * to run before Track or SendEvent, because it fills in the tracker configuration and then calls
 * InitTracker. Init does nothing while a debugger is attached. The ViewType constants are the
 * screen names callers pass to Track. Both sending methods push the plugin call onto the thread
 * pool, so the caller only awaits it.
 */
using Plugin.GoogleAnalytics;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlsaNex.Common.Analytics
{
    public static class GoogleAnalyticsHelper
    {
        /// <summary>
        /// Screen names reported by Track; renaming one splits that screen's history under two
        /// names.
        /// </summary>
        public const string ViewTypeForecast = "ForecastView";
        public const string ViewTypePersonalView = "PersonalView";
        public const string ViewTypeRegisterCatchView = "RegisterCatchView";
        public const string ViewTypeEditCatchView = "EditCatchView";
        public const string ViewTypeLatestView = "LatestView";
        public const string ViewTypeScoreboard = "ScoreboardView";
        public const string ViewTypeUserDetail = "UserDetailView";
        public const string ViewTypeMapView = "MapView";
        public const string ViewTypePersonalLogMapView = "PersonalLogMapView";
        public const string ViewTypePersonalLogFeedView = "PersonalLogFeedView";
        public const string ViewTypeDetailCatchView = "DetailCatchView";
        public const string ViewTypeStatsView = "StatsView";

        public static void Init()
        {
            // An attached debugger skips all configuration and InitTracker, so debug sessions
            // never set up the tracker.
            if (Debugger.IsAttached)
                return;

            try
            {
                var appid = string.Empty;

                // The platform label becomes the AppId; on any platform other than these three it
                // keeps its initial value.
                if (Device.RuntimePlatform == Device.Android)
                    appid = "Android";

                if (Device.RuntimePlatform == Device.iOS)
                    appid = "Ios";

                if (Device.RuntimePlatform == Device.UWP)
                {
                    // UWP is split by idiom: phones get one label, and every other idiom gets the
                    // desktop label.
                    if (Device.Idiom == TargetIdiom.Phone)
                        appid = "Windows 10 Mobile";
                    else
                        appid = "Windows 10 Desktop";
                }

                GoogleAnalytics.Current.Config.TrackingId = "UA-XXXXXXXX-X";
                GoogleAnalytics.Current.Config.AppId = appid;
                GoogleAnalytics.Current.Config.AppName = "Alsanex";
                
                GoogleAnalytics.Current.Config.AppVersion = "1.0.0.0";
                // InitTracker runs only after every Config field is set. Any exception during
                // setup is swallowed by the empty catch, so Init never throws.
                GoogleAnalytics.Current.InitTracker();
            }
            catch (Exception)
            {
            }
        }


        public static async Task Track(string viewname)
        {
            await Task.Run(() => GoogleAnalytics.Current.Tracker.SendView(viewname));
        }

        public static async Task SendEvent(string action)
        {
            await Task.Run(()=>GoogleAnalytics.Current.Tracker.SendEvent("event", action));
        }

        
    }
}
