/*
 * Resolves a XAML Translate key to its AppResources string when the markup is loaded.
 */
using System;
using System.Reflection;
using AlsaNex.Common.Language;
using System.Resources;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.Common.Language
{
    /// <summary>
    /// Text is the content property, so the key can be written positionally in markup.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        const string ResourceId = "AlsaNex.Localization.AppResources";
        public string Text { get; set; }

        public TranslateExtension()
        {
            // Only iOS and Android set ci from the platform service; elsewhere it stays null, and
            // GetString falls back to the current UI culture.
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
        }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields an empty string.
            if (Text == null)
            {
                return "";
            }

            var resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            
            var translation = resmgr.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // HACK: returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

    }
}
