/*
 * Two XAML value converters upper-case a bound value for display. One formats a DateTime using the
 * converter parameter as the format string. The other upper-cases any value's text. Each class is
 * also its own markup extension.
 */
using System;
using Xamarin.Forms.Xaml;

namespace AlsaNex.Common.Converters
{
    public class UpperCaseDateConverter : Xamarin.Forms.IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed to DateTime, so a non-date value throws. With a null parameter
            // the default format applies. Upper-casing uses invariant rules, and the culture
            // argument is ignored.
            return ((DateTime) value).ToString((string) parameter).ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returning this lets XAML use the converter inline without declaring it as a resource.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class UpperCaseStringConverter : Xamarin.Forms.IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToUpper follows the current thread culture, unlike the invariant upper-casing in the
            // date converter.
            return value.ToString().ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Going back lower-cases the whole text.
            return value.ToString().ToLower();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
