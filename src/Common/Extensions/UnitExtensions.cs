/*
 * Converts and formats weights, lengths and weather values between the stored metric form and the
 * display units chosen by Settings.Default.UseImperialUnits. A null setting is treated like false,
 * so metric is the default. Imperial conversions round to the nearest integer with ToEven, so an
 * exact x.5 goes to the even neighbour. Null inputs return early: the formatters return an empty
 * string, "-" or null, and the int? converters return null.
 */
using System;
using AlsaNex.Common.Language;

namespace AlsaNex.Common.Extensions
{
    public static class UnitExtensions
    {
        /// <summary>
        /// Appends " g", or " oz" when imperial units are on; the number in the string itself is
        /// not converted.
        /// </summary>
        public static string WithWeightUnit(this string weight)
        {
            if (!Settings.Default.UseImperialUnits.HasValue || !Settings.Default.UseImperialUnits.Value)
            {
                return weight + " g";
            }

            return weight + " oz";
        }

        /// <summary>
        /// Same rule as WithWeightUnit, with cm or inch.
        /// </summary>
        public static string WithLengthUnit(this string length)
        {
            if (!Settings.Default.UseImperialUnits.HasValue || !Settings.Default.UseImperialUnits.Value)
            {
                return length + " cm";
            }

            return length + " inch";
        }

        public static string WithWeightUnitDesc(this string weight)
        {
            if (!Settings.Default.UseImperialUnits.HasValue || !Settings.Default.UseImperialUnits.Value)
            {
                return weight + " (g)";
            }

            return weight + " (oz)";
        }

        public static string WithLengthUnitDesc(this string length)
        {
            if (!Settings.Default.UseImperialUnits.HasValue || !Settings.Default.UseImperialUnits.Value)
            {
                return length + " (cm)";
            }

            return length + " (inch)";
        }

        /// <summary>
        /// With imperial on, the input is multiplied by 28.3495; for example, 10 becomes 283.495,
        /// rounded to 283. With metric, the input passes through unchanged.
        /// </summary>
        public static int? ToGram(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                   return (int?)Math.Round((Double)(value * 28.3495), MidpointRounding.ToEven);
                }
            }

            return value;

        }

        /// <summary>
        /// With imperial on, the input is multiplied by 2.54; for example, 12 becomes 30.48,
        /// rounded to 30.
        /// </summary>
        public static int? ToCentimeters(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    return (int?)Math.Round((Double)(value * 2.54), MidpointRounding.ToEven);
                }
            }

            return value;
        }

        /// <summary>
        /// Inverse of ToGram: with imperial on, it divides by 28.3495, so 1000 becomes 35.27,
        /// rounded to 35. A round trip back through ToGram gives 992, not 1000.
        /// </summary>
        public static int? ToOunce(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    return (int?) Math.Round((Double)(value / 28.3495), MidpointRounding.ToEven);
                }
            }

            return value;
        }

        /// <summary>
        /// With imperial on, it divides by 2.54; for example, 30 becomes 11.81, rounded to 12.
        /// </summary>
        public static int? ToInch(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    return (int?) Math.Round((Double)(value / 2.54), MidpointRounding.ToEven);
                }
            }

            return value;
        }

        public static string LengthToLocal(this int? value)
        {
            if (value == null)
                return string.Empty;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    // For example, 30 gives "12 inch"; the metric output keeps the stored number,
                    // as in "30 cm".
                    return $"{(int)Math.Round((Double)(value / 2.54),MidpointRounding.ToEven)} inch";
                }
            }

            return $"{value} cm";
        }

        public static string LengthToLocalNoPrefix(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    return ((int) Math.Round((Double) (value / 2.54), MidpointRounding.ToEven)).ToString();
                }
            }

            return value.ToString();
        }

        public static string TemperatureToLocal(this decimal? value)
        {
            if (value == null)
                return "-";

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    // Converts Celsius to Fahrenheit in decimal: 20 gives 68, and 21.5 gives 70.7,
                    // rounded to 71.
                    var fahrenheit = value * 1.8m + 32.0m;
                    return $"{(int)Math.Round((Double)fahrenheit, MidpointRounding.ToEven)} f";
                }
            }

            // The metric branch truncates instead of rounding, so 20.7 shows as "20 c".
            return $"{(int)value.Value} c";
        }
        
        /// <summary>
        /// Ignores the unit setting and always formats hPa, rounded to even; for example, 1013.5
        /// gives 1014.
        /// </summary>
        public static string BarometerToLocal(this decimal? value)
        {
            if (value == null)
                return "-";

            return $"{(int) Math.Round((Double)value, MidpointRounding.ToEven)} hPa";
        }
        
        public static string WindToLocal(this decimal? value, string direction)
        {
            if (value == null)
                return "-";

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    // Converts metres per second to miles per hour: 10 with direction "N" gives
                    // 22.3694, shown as "22 N mph". The metric branch below truncates, so 3.9
                    // shows as 3.
                    var miles = value * 2.23694m;
                    return $"{(int) Math.Round((Double)miles, MidpointRounding.ToEven)} {direction} mph";
                }
            }

            return $"{(int)value.Value} {direction} m/s";
        }

        /// <summary>
        /// Imperial splits grams into pounds and ounces. Example: 1000 g is 2.2046 lb, shown as 2
        /// lb 3 oz.
        /// </summary>
        public static string WeightToLocal(this int? value)
        {
            if (value == null)
                return string.Empty;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    double pounds = ((double)value) / 453.59237;
                    double poundsRemainder = pounds % 1;
                    int lbs = (int)pounds;
                    int ouncesInt = (int)Math.Round(poundsRemainder * 16, MidpointRounding.ToEven);
                    // When the ounce part rounds up to 16, it becomes a whole pound. For example,
                    // 1360 g is 2.998 lb, and its 15.97 oz rounds to 16, giving "3 lb 0 oz" rather
                    // than "2 lb 16 oz".
                    if (ouncesInt % 16 == 0)
                    {
                        lbs += ouncesInt / 16;
                        ouncesInt = 0;
                    }

                    return  $"{lbs} lb {ouncesInt} oz";
                }
            }

            return $"{value} g";
        }

        /// <summary>
        /// Not an extension method, and it ignores the unit setting. Empty or null parts count as
        /// 0, and int.Parse throws on anything non-numeric. It uses 2.2046 lb per kg and truncates:
        /// 2 lb 3 oz is 2.1875 lb, or 992.2 g, returned as "992".
        /// </summary>
        public static string LbAndOzToGram(string weightLb, string weightOz)
        {
            var lb = 0;
            var oz = 0;

            if (!string.IsNullOrEmpty(weightLb))
            {
                lb = int.Parse(weightLb);
            }

            if (!string.IsNullOrEmpty(weightOz))
            {
                oz = int.Parse(weightOz);
            }

            const double PoundsPerKilogram = 2.2046;

            return ((int)((lb+(double)oz/16)/ PoundsPerKilogram * 1000)).ToString();
        }

        /// <summary>
        /// Uses the same pound and ounce split as WeightToLocal, but always imperial whatever the
        /// setting. Null, zero or negative grams give a pair of empty strings, so a zero weight
        /// shows blank fields.
        /// </summary>
        public static Tuple<string,string> GramToLbsAndOz(this int? value)
        {
            if (value == null || value <= 0)
                return Tuple.Create(string.Empty, string.Empty);

            double pounds = ((double)value) / 453.59237;
            double poundsRemainder = pounds % 1;
            int lbs = (int)pounds;
            int ouncesInt = (int)Math.Round(poundsRemainder * 16, MidpointRounding.ToEven);
            if (ouncesInt % 16 == 0)
            {
                lbs += ouncesInt / 16;
                ouncesInt = 0;
            }

            return Tuple.Create(lbs.ToString(),ouncesInt.ToString());
        }

        /// <summary>
        /// With imperial on, it gives total ounces without splitting off pounds; for example, 1000
        /// becomes "35".
        /// </summary>
        public static string WeightToLocalNoPrefix(this int? value)
        {
            if (value == null)
                return null;

            if (Settings.Default.UseImperialUnits.HasValue)
            {
                if (Settings.Default.UseImperialUnits.Value)
                {
                    return ((int)Math.Round((Double)(value / 28.3495), MidpointRounding.ToEven)).ToString();
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Each 22.5-degree sector maps to a translation key, two sectors a direction; +1 and Floor
        /// center each direction on its bearing, and % 16 wraps 360 back to North. Example: 100°
        /// gives 5.44, which is sector 5, "East", and 30° gives sector 2, "NorthEast".
        /// </summary>
        public static string WindDegreesToText(this decimal? directionDegrees)
        {
            if (directionDegrees == null)
                return "";
            
            double sector = Math.Floor((double)directionDegrees.Value / 22.5 + 1);
            var directionKeys = new[]
            {
                "North",
                "North",
                "NorthEast",
                "NorthEast",
                "East",
                "East",
                "SouthEast",
                "SouthEast",
                "South",
                "South",
                "SouthWest",
                "SouthWest",
                "West",
                "West",
                "NorthWest",
                "NorthWest"
            };
            var translateKey = directionKeys[((int) sector) % 16];
            // A missing translation key yields an empty string rather than null.
            return PlatformCulture.GetResourceManager().GetString(translateKey) ?? string.Empty;
        }
    }
}
