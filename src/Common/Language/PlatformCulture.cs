/*
 * Provides the shared string resource lookup and parses platform culture identifiers into language
 * and locale parts.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using AlsaNex.Common.Language;

namespace AlsaNex.Common.Language
{

    public class PlatformCulture
    {
        /// <summary>
        /// Returns null when the key has no entry.
        /// </summary>
        public static string GetTranslation(string key)
        {
            return GetResourceManager().GetString(key);
        }

        /// <summary>
        /// Builds a new ResourceManager over the AppResources resources in this assembly on every
        /// call. When GetString is called on it without a culture, it resolves strings for the
        /// current UI culture.
        /// </summary>
        public static  ResourceManager GetResourceManager()
        {
            CultureInfo ci = null;
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
            else
            {
                ci = CultureInfo.CurrentCulture;
            }
            return new ResourceManager("AlsaNex.Localization.AppResources", typeof(PlatformCulture).GetTypeInfo().Assembly);
        }

        public PlatformCulture(string platformCultureString)
        {
            if (String.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected culture identifier", "platformCultureString"); // in C# 6 use nameof(platformCultureString)
            }

            // Keeps only the first two dash-separated parts: "en_US" gives en and US, and
            // "zh-Hans-CN" gives zh and Hans. An identifier starting with a dash has its dash at
            // index 0, so the whole string goes into LanguageCode.
            PlatformString = platformCultureString.Replace("_", "-"); // .NET expects dash, not underscore
            if (PlatformString.IndexOf("-", StringComparison.Ordinal) > 0)
            {
                var parts = PlatformString.Split('-');
                LanguageCode = parts[0];
                LocaleCode = parts[1];
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public string PlatformString { get; private set; }
        public string LanguageCode { get; private set; }
        public string LocaleCode { get; private set; }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
