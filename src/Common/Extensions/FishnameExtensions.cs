/*
 * Looks up a fish type's localized name using its numeric Id as the resource key, and falls back
 * to the type's Name when no non-empty translation exists.
 */
using AlsaNex.Common.Language;
using AlsaNex.Model.Contract;

namespace AlsaNex.Common.Extensions
{
    public static class FishnameExtensions
    {
        public static string ToLocalFishname(this FishType fishtype)
        {
            var fishNameLocal = PlatformCulture.GetResourceManager().GetString(fishtype.Id.ToString()) ?? string.Empty;
            if (!string.IsNullOrEmpty(fishNameLocal))
            {
                return fishNameLocal;
            }
            
            return fishtype.Name;
        }
    }
}
