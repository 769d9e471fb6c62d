/*
 * Groups two standing rows together as Item1 and Item2.
 */
using AlsaNex.Model;

namespace AlsaNex.Model
{
    public class StandingItemPair
    {
        public StandingItem Item1 { get; set; }

        public StandingItem Item2 { get; set; }
    }
}
