using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    /// <summary>
    /// Frame whose corner radius is a double, so a double value set in code or XAML is taken. It has
    /// no CLR property of its own, which would be ambiguous with Frame's float one for the XAML loader.
    /// </summary>
    public class CustomFrame : Frame
    {
        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(double), typeof(CustomFrame), 0d,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((Frame) bindable).CornerRadius = (float) (double) newValue);
    }
}
