// Stand-in for SfPopupLayout, PopupView and PopupStyle of the Syncfusion.SfPopupLayout.XForms package (GAPS.md P.1).
// While IsOpen, the layout's Content is the PopupView holding a fresh ContentTemplate.CreateContent(), so the popup
// takes the layout's BindingContext and is found by walking the visual tree; closed, the layout shows nothing.
// A user's close is IsOpen = false, which the TwoWay-by-default binding writes back.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AnimationMode { Fade, SlideOnBottom }

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPopupLayout)b).Update());

        PopupView popupView;
        public PopupView PopupView { get => popupView; set { popupView = value; Update(); } }
        public bool StaysOpen { get; set; }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public void Show()
        {
            IsVisible = true;
            IsOpen = true;
        }

        // The flag only changes where the real popup is placed on a phone's screen.
        public void Show(bool fullScreen) => Show();

        void Update()
        {
            if (IsOpen && popupView != null)
            {
                popupView.Content = popupView.ContentTemplate?.CreateContent() as View;
                Content = popupView;
            }
            else
            {
                Content = null;
                if (popupView != null) popupView.Content = null;
            }
        }
    }

    public class PopupView : ContentView
    {
        public DataTemplate ContentTemplate { get; set; }
        public AnimationMode AnimationMode { get; set; }
        public bool ShowHeader { get; set; }
        public string HeaderTitle { get; set; }
        public bool ShowFooter { get; set; }
        public double AnimationDuration { get; set; }
        public PopupStyle PopupStyle { get; set; }
    }

    public class PopupStyle : BindableObject
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PopupStyle), Color.Default);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public FontAttributes HeaderFontAttribute { get; set; }
        public string HeaderFontFamily { get; set; }
        public double HeaderFontSize { get; set; }
        public double CornerRadius { get; set; }
        public TextAlignment HeaderTextAlignment { get; set; }
        public Color HeaderTextColor { get; set; }
    }
}
