// Stand-in for SfImageEditor and ToolbarSettings of the Syncfusion.SfImageEditor.XForms package (GAPS.md P.1).
// The app only views a picture with it, so it is a Forms Image: Source (a bound URL string becomes a UriImageSource).
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public enum PanningMode { SingleFinger }

    public class SfImageEditor : Image
    {
        public static readonly BindableProperty EnableZoomingProperty = BindableProperty.Create(nameof(EnableZooming), typeof(bool), typeof(SfImageEditor), false);
        public static readonly BindableProperty PanningModeProperty = BindableProperty.Create(nameof(PanningMode), typeof(PanningMode), typeof(SfImageEditor), PanningMode.SingleFinger);
        public static readonly BindableProperty ToolbarSettingsProperty = BindableProperty.Create(nameof(ToolbarSettings), typeof(ToolbarSettings), typeof(SfImageEditor));

        public bool EnableZooming { get => (bool)GetValue(EnableZoomingProperty); set => SetValue(EnableZoomingProperty, value); }
        public PanningMode PanningMode { get => (PanningMode)GetValue(PanningModeProperty); set => SetValue(PanningModeProperty, value); }
        public ToolbarSettings ToolbarSettings { get => (ToolbarSettings)GetValue(ToolbarSettingsProperty); set => SetValue(ToolbarSettingsProperty, value); }
    }

    public class ToolbarSettings : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarSettings), true);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }
}
