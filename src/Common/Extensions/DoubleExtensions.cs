/*
 * Clamps a value into min..max; for example, 5 with 0..3 gives 3, and -1 gives 0.
 */
using System;

namespace AlsaNex.Common.Extensions
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
