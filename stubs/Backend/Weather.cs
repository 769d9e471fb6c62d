// Stand-in for the weather service the real backend asks, which can't be had here: it derives plausible weather
// deterministically from position and time with a plain formula (season and day/night from latitude, longitude and
// date; slow "weather systems" as waves over time and place). Used for the forecast and for catches saved with a position.
using AlsaNex.Model.Contract;

namespace Backend;

public static class Weather
{
    const double MphPerMps = 2.23694;

    record Reading(double TempC, double Pressure, double Humidity, double Cloudiness, double WindMps, double GustMps, double WindDeg, double RainMm);

    static Reading At(double lat, double lon, DateTime utc)
    {
        var hours = (utc - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalHours;
        var solarHour = ((utc.TimeOfDay.TotalHours + lon / 15) % 24 + 24) % 24;
        var season = Math.Cos(2 * Math.PI * (utc.DayOfYear - 200) / 365.25) * Math.Sign(lat); // +1 midsummer, -1 midwinter
        var system = Math.Sin(hours / 40 + lat * 0.11 + lon * 0.07); // +1 under a high, -1 under a low
        var gusty = Math.Abs(Math.Sin(hours / 17 + lon * 0.05));
        var temp = 28 - 0.4 * Math.Abs(lat) + (3 + 0.15 * Math.Abs(lat)) * season
                   + 4 * Math.Cos(2 * Math.PI * (solarHour - 15) / 24) + 2 * system;
        var cloud = Math.Clamp(50 - 45 * system + 10 * Math.Sin(hours / 7), 0, 100);
        var humidity = Math.Clamp(65 - 20 * system + 10 * Math.Cos(2 * Math.PI * (solarHour - 4) / 24), 20, 100);
        var wind = 1.5 + 3.5 * (1 - system) + 2 * gusty;
        var direction = ((200 + 90 * Math.Cos(hours / 30) + lon) % 360 + 360) % 360;
        var rain = system < -0.3 ? (-system - 0.3) * 8 : 0;
        return new Reading(temp, 1013 + 15 * system, humidity, cloud, wind, wind * 1.5, direction, rain);
    }

    public static Forecast Forecast(double lat, double lon, DateTime utc)
    {
        var r = At(lat, lon, utc);
        // Fish bite best under steady, slightly high pressure, light wind and little rain.
        var rating = 10 - Math.Abs(r.Pressure - 1016) / 3 - Math.Max(0, r.WindMps - 5) - r.RainMm / 2 - (r.TempC < 0 ? 2 : 0);
        return new Forecast
        {
            HasResult = true, Temperatur = D(r.TempC), Cloudiness = D(r.Cloudiness, 0), Humidity = D(r.Humidity, 0),
            WindDirectionDeg = D(r.WindDeg, 0), WindSpeedMps = D(r.WindMps), WindGustMps = D(r.GustMps), Pressure = D(r.Pressure, 0),
            ForecastRating = D(Math.Clamp(rating, 0, 10)), RainAmount = D(r.RainMm)
        };
    }

    /// <summary>Fills the weather of a catch registered at this position, at its Registered time (wind in mph).</summary>
    public static void Fill(Catch c, double lat, double lon)
    {
        var r = At(lat, lon, c.Registered);
        c.Temperature = D(r.TempC); c.Pressure = D(r.Pressure, 0); c.Humidity = D(r.Humidity, 0); c.Cloudiness = D(r.Cloudiness, 0);
        c.WindDirection = D(r.WindDeg, 0); c.WindSpeed = D(r.WindMps * MphPerMps); c.WindGust = D(r.GustMps * MphPerMps);
    }

    static decimal D(double value, int digits = 1) => Math.Round((decimal)value, digits);
}
