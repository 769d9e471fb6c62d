/*
 * Plain holder of weather readings with no DataContract attributes; each measurement is a nullable
 * decimal so a missing reading stays null rather than zero, and HasResult is a separate flag.
 */
namespace AlsaNex.Model.Contract
{
    public class Forecast
    {
        public bool HasResult { get; set; }

        public decimal? Temperatur { get; set; }

        public decimal? Cloudiness { get; set; }

        public decimal? Humidity { get; set; }

        public decimal? WindDirectionDeg { get; set; }

        public decimal? WindGustMps { get; set; }

        public decimal? WindSpeedMps { get; set; }

        public decimal? Pressure { get; set; }

        public decimal? ForecastRating { get; set; }

        public decimal? RainAmount { get; set; }

    }
}
