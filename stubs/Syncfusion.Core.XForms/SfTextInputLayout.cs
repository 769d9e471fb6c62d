// Stand-in for SfTextInputLayout of the Syncfusion.Core.XForms package (GAPS.md P.1).
// The input view is the real content of this ContentView, so it is shown, inherits the BindingContext and is
// found by walking the visual tree; Hint (the field's label), ErrorText and HasError are readable bindable properties.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout));
        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);

        public View InputView { get => Content; set => Content = value; }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public string HelperText { get; set; }
        public Color FocusedColor { get; set; }
        public Color ContainerBackgroundColor { get; set; }
        public ContainerType ContainerType { get; set; }
        public bool IsHintAlwaysFloated { get; set; }
        public bool EnablePasswordVisibilityToggle { get; set; }
    }
}
