/*
 * Contract for reading the current culture and setting the app locale.
 */
using System.Globalization;
using Xamarin.Forms;


namespace AlsaNex.Common.Language
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
