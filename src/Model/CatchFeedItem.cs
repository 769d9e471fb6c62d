/*
 * Feed row model for one catch: wraps a Catch with preformatted strings and derives display text,
 * visibility flags, a relative registration time and a weather summary from them. Derived
 * properties are computed on every read and raise no change notification, so RegDate reflects the
 * moment it is read.
 */
using System;
using AlsaNex.Common.Extensions;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
namespace AlsaNex.Model
{
    public class CatchFeedItem
    {
        public Catch Catch { get; set; }

        public string FishtypeLocalName { get; set; }

        public string CatcherName { get; set; }

        public string Weight { get; set; }

        public string Length { get; set; }

        public string ImageUrl { get; set; }

        public string FacebookImageUrl { get; set; }

        public string CatchNote { get; set; }

        /// <summary>
        /// True only when CatchNote is non-empty, because Note is empty in exactly that case.
        /// </summary>
        public bool HasNote => !string.IsNullOrEmpty(Note);

        public bool ShowImage => !string.IsNullOrEmpty(ImageUrl);

        /// <summary>
        /// Weight wins when both are set; Length is shown only when Weight is null or empty.
        /// </summary>
        public string WeightLengthDescription => string.IsNullOrEmpty(Weight) ? Length : Weight;

        /// <summary>
        /// Produces an upper-cased line such as "CATCHER | PIKE 2.1 KG", with Length taking the
        /// last slot when Weight is empty.
        /// </summary>
        public string Description => (CatcherName + " | " + FishtypeLocalName + " " + WeightLengthDescription).ToUpper();
        public string Note => string.IsNullOrEmpty(CatchNote) ? string.Empty : "\"" + CatchNote + "\"";

        /// <summary>
        /// Relative age for catches registered today, in local time: 40 minutes ago gives "40
        /// min.", 3 h 20 min ago gives "3 h."; anything from an earlier calendar day falls back to
        /// a yyyyMMdd HH:mm timestamp.
        /// </summary>
        public string RegDate
        {
            get
            {
                var regdate = Catch.Registered.ToLocalTime();
                var timespan = DateTime.Now.ToLocalTime().Subtract(regdate);
                if (timespan.Hours < 1 && regdate.Date == DateTime.Now.Date)
                {
                    return $"{timespan.Minutes} min.";
                }
                else if (timespan.Hours >= 1 && regdate.Date == DateTime.Now.Date)
                {
                    return $"{timespan.Hours} h.";
                }

                return regdate.ToString("yyyyMMdd HH:mm");
            }
        }

        /// <summary>
        /// Returns NoWeatherData only when wind speed is missing; other missing readings just leave
        /// an empty slot in the string. Wind speed is multiplied by 0.44704 before printing as m/s,
        /// so 10 becomes "4.5".
        /// </summary>
        public string WeatherÍnfo
        {
            get
            {
                var wind = Catch.WindSpeed == null ? string.Empty : (Catch.WindSpeed * 0.44704m).Value.ToString("0.0");
                var clouds = Catch.Cloudiness == null ? string.Empty : GetCloudiness(Catch.Cloudiness.Value);
                var temp = Catch.Temperature == null ? string.Empty : Catch.Temperature?.ToString("0");
                var windDirection = Catch.WindDirection == null ? string.Empty : GetWindDirection(Catch.WindDirection.Value);
                var barometer = Catch.Pressure == null ? string.Empty : Catch.Pressure.Value.ToString("#");

                if (string.IsNullOrEmpty(wind))
                {
                    return AppResources.NoWeatherData;
                }

                return $"{temp}c, {wind} m/s ({windDirection}), {clouds}, {barometer} hPa";
            }
        }


        /// <summary>
        /// Bands: 0 up to 50 is Sunshine, 50 up to 75 is PartlyCloud, and everything else,
        /// including 75 and above or negatives, is Cloudy.
        /// </summary>
        public static string GetCloudiness(decimal percentage)
        {
            if (percentage >= 0 && percentage < 50)
            {
                return AppResources.Sunshine;
            }
            else if (percentage >= 50 && percentage < 75)
            {
                return AppResources.PartlyCloud;
            }

            return AppResources.Cloudy;
        }

        /// <summary>
        /// Quadrants around the compass points: 315 through 45 is North, 45 up to 135 East, 135 to
        /// 225 inclusive South, otherwise West, so 225 is South and 226 is West.
        /// </summary>
        private static string GetWindDirection(decimal degrees)
        {
            if (degrees >= 315 || degrees < 45)
            {
                return AppResources.North;
            }

            if (degrees < 135 && degrees >= 45)
            {
                return AppResources.East;
            }

            if (degrees <= 225 && degrees >= 135)
            {
                return AppResources.South;
            }
            return AppResources.West;
        }

    }
}
