/*
 * Turns one catch from a personal log into display-ready values for a feed row. The title, the
 * relative registration time and a one-line weather summary all come from CatchItem.Catch; the
 * weather summary is built with GetCloudiness and GetWindDirection. Image layout comes from the
 * item's own ImageUrl, ImageWidth and ImageHeight, which also decide the landscape test behind
 * FishImageHeight. The item's Weight, Length and CatchNote are set separately, so they can differ
 * from the values inside CatchItem.Catch.
 */
using System;
using System.Text;
using AlsaNex.Model.Contract;
using AlsaNex.Common;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using Xamarin.Forms;
using AlsaNex.Common.Extensions;

namespace AlsaNex.Model
{
    public class PersonalLogFeedItem
    {
        private string _tournamentDescription = string.Empty;
        /// <summary>
        /// Must hold a Catch before Description, RegDate or WeatherÍnfo is read, because those
        /// getters dereference CatchItem.Catch without a null check.
        /// </summary>
        public CatchTournament CatchItem { get; set; }

        public int? TournamentId { get; set; }

        public string TournamentDescription
        {
            get { return _tournamentDescription ?? string.Empty; }
            set { _tournamentDescription = value; }
        }

        public int? Weight { get; set; }

        public int? Length { get; set; }

        public string ImageUrl { get; set; }

        public int? ImageHeight { get; set; }

        public int? ImageWidth { get; set; }

        public bool ImageIsLandscape
        {
            // An image of unknown size, or a square one, counts as portrait; for example 800 wide
            // by 600 high is landscape, while 600 by 600 is not.
            get { return ImageHeight.HasValue && ImageWidth.HasValue && ImageWidth > ImageHeight; }
        }

        public string CatchNote { get; set; }

        public string Bait { get; set; }

        public bool ShowImage
        {
            get { return !string.IsNullOrEmpty(ImageUrl); }
        }

        public Tuple<string, int?, int?> FishImageInfo
        {
            get { return Tuple.Create(ImageUrl, ImageWidth, ImageHeight); }
        }

        /// <summary>
        /// Prefers weight; with no weight, the length in the chosen unit.
        /// </summary>
        public string WeightLengthDescription
        {
            get
            {
                return !Weight.HasValue ? Length.ToInch().ToString().WithLengthUnit() : Weight.WeightToLocal();
            }
        }

        public string Description
        {
            get { return GetTitle(); }
        }

        public string Note
        {
            // Wraps the note in double quotes; ShowNote and HasNote both test this wrapped value,
            // which is empty only when CatchNote is null or empty.
            get { return string.IsNullOrEmpty(CatchNote) ? string.Empty : "\"" + CatchNote + "\""; }
        }

        public bool ShowNote
        {
            get { return !string.IsNullOrEmpty(Note); }
        }

        public string FacebookImage
        {
            get
            {
                // Builds a 35 by 35 picture URL for the signed-in user taken from Settings, not
                // for the catch's owner, and falls back to ImageHelper.FacebookTestUserId when no
                // Facebook id is stored.
                long userid = Settings.Default.CurrentUserFacebookUserId ?? ImageHelper.FacebookTestUserId;

                return string.Format("{0}{1}/picture?height=35&width=35", Settings.FacebookApiBaseUrl, userid);
            }
        }

        public string RegDate
        {
            get
            {
                DateTime dateValue = CatchItem.Catch.Registered.ToLocalTime();

                TimeSpan t = DateTime.Now.ToLocalTime().Subtract(dateValue);

                // A catch from the same calendar day that is under one hour old shows minutes, and
                // an older one from that day shows hours; for example, registered 09:20 with now
                // 10:05 gives "45 min.", and registered 07:30 gives "2 h.". Catches from earlier
                // days get the full timestamp.
                if (t.Hours < 1 && dateValue.Date == DateTime.Now.Date)
                {
                    return t.Minutes.ToString() + " min.";
                }

                if (t.Hours >= 1 && dateValue.Date == DateTime.Now.Date)
                {
                    return t.Hours.ToString() + " h.";
                }

                return dateValue.ToString("yyyyMMdd HH:mm") + (string.IsNullOrEmpty(TournamentDescription) ? string.Empty : " | " + TournamentDescription);
            }
        }

        public bool HasNote
        {
            get
            {
                return !string.IsNullOrEmpty(Note);
            }
        }

        public string WeatherÍnfo
        {
            get
            {
                // 10 becomes 4.4704 and is formatted as "4.5".
                string windSpeedConvertedToMeterPerSecond = CatchItem.Catch.WindSpeed == null
                    ? string.Empty
                    : (CatchItem.Catch.WindSpeed.Value * 0.44704m).ToString("0.0");

                string cloudiness = CatchItem.Catch.Cloudiness == null
                    ? string.Empty
                    : GetCloudiness(CatchItem.Catch.Cloudiness.Value);

                string temp = CatchItem.Catch.Temperature == null
                    ? string.Empty
                    : (CatchItem.Catch.Temperature == null ? null : CatchItem.Catch.Temperature.Value.ToString("0"));

                string windDirection = CatchItem.Catch.WindDirection == null
                                ? string.Empty
                                : GetWindDirection(CatchItem.Catch.WindDirection.Value);

                string pressure = CatchItem.Catch.Pressure == null ? string.Empty : CatchItem.Catch.Pressure.Value.ToString("#");

                // A missing wind speed alone decides that there is no weather data; any other
                // missing reading just leaves an empty gap in the text.
                if (string.IsNullOrEmpty(windSpeedConvertedToMeterPerSecond))
                {
                    return AppResources.NoWeatherData;
                }

                // For example, temperature 12.4, wind speed 10 from 20 degrees, cloudiness 30 and
                // pressure 1013 give "12c, 4.5 m/s (N), S, 1013 hPa", where N and S stand for the
                // localized north and sunshine texts.
                return temp + "c, "
                       + windSpeedConvertedToMeterPerSecond + " m/s (" + windDirection + "), "
                       + cloudiness + ", " + pressure + " hPa";
            }
        }

        /// <summary>
        /// Starts with the local species name and a space. Weight is followed by a space, so a
        /// weight-only catch ends in a trailing space, as in "Pike 1000 g ", and a catch with
        /// neither weight nor length gives just "Pike ".
        /// </summary>
        private string GetTitle()
        {
            var builder = new StringBuilder();

            builder.Append(CatchItem.Catch.Fishtype.ToLocalFishname() + " ");

            // A comma is added only when both weight and length follow, e.g. "Pike 1000 g, 50 cm".
            if (CatchItem.Catch.Weight != null)
            {
                builder.Append(CatchItem.Catch.Weight.WeightToLocal() ?? "");
                if (CatchItem.Catch.Length != null)
                {
                    builder.Append(",");
                }

                builder.Append(" ");
            }

            if (CatchItem.Catch.Length != null)
            {
                builder.Append((CatchItem.Catch.Length.ToInch().ToString()).WithLengthUnit() ?? "");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Below 50 is sunshine, and 50 up to but not including 75 is partly cloudy; 75 and above,
        /// and any negative value, count as cloudy.
        /// </summary>
        public static string GetCloudiness(decimal percentage)
        {
            if (percentage >= 0 && percentage < 50)
            {
                return AppResources.Sunshine;
            }

            if (percentage >= 50 && percentage < 75)
            {
                return AppResources.PartlyCloud;
            }

            return AppResources.Cloudy;
        }

        /// <summary>
        /// Four sectors: 315 and above, or below 45, is north; 45 up to 135 is east; 135 to 225
        /// inclusive is south; above 225 and below 315 is west. For example, 225 gives south and
        /// 226 gives west.
        /// </summary>
        private static string GetWindDirection(decimal degrees)
        {
            if ((degrees >= 315) || (degrees < 45))
            {
                return AppResources.North;
            }

            if ((degrees < 135) && (degrees >= 45))
            {
                return AppResources.East;
            }

            if ((degrees <= 225) && (degrees >= 135))
            {
                return AppResources.South;
            }

            return AppResources.West;
        }
        public int FishImageHeight
        {
            get
            {
                // Landscape images get half the height of portrait ones, and non-phone devices
                // double both values: 200 or 400 on phones, 400 or 800 elsewhere.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    return ImageIsLandscape ? 200 : 400;
                }

                return ImageIsLandscape ? 400 : 800;
            }
        }
    }
}
