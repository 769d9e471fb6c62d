/*
 * Inverts a bool in both binding directions. As a markup extension it returns itself, so XAML can
 * use it inline without a resource entry.
 */
using System;
using Xamarin.Forms.Xaml;

namespace AlsaNex.Common.Converters
{
    public class InverseBoolConverter : Xamarin.Forms.IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool: a null value or one of another type throws on the
            // cast.
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return !(bool) value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
