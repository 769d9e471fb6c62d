/*
 * A view with no behaviour of its own in this code; it only carries an ad unit id as a bindable
 * property, which defaults to an empty string.
 */
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class CustomAdView : Xamarin.Forms.View
    {
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create<CustomAdView, string>(p => p.AdUnitId, "");

        public string AdUnitId
        {
            get => (string) GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }
}
