/*
 * Id 999 marks a special fish type standing for multiple species. The factory builds one with that
 * Id, and both checks compare only the Id, ignoring Name.
 */
using AlsaNex.Model.Contract;

namespace AlsaNex.Common.Helpers
{
    public static class FishTypeHelper
    {
        public static FishType CreateMultipleSpeciesFishtype()
        {
            return new FishType()
            {
                Id = 999,
                Name = "Multiple Species",
            };
        }

        public static bool IsMultipleSpeciesFishType(this FishType fishType)
        {
           return IsMultipleSpeciesFishType(fishType.Id);
        }

        public static bool IsMultipleSpeciesFishType(int value)
        {
            return value == 999;
        }
    }
}
