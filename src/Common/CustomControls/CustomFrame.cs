using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    /// <summary>
    /// Frame whose corner radius is a double, so a double value set in code or XAML is taken.
    /// </summary>
    public class CustomFrame : Frame
    {
        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(double), typeof(CustomFrame), 0d,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((Frame) bindable).CornerRadius = (float) (double) newValue);

        public new double CornerRadius
        {
            get => (double) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
