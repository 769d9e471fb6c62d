// Stand-in for SfCircularGauge and its Header, Scale, NeedlePointer and Range of the Syncfusion.SfGauge.XForms package
// (GAPS.md P.1). No dial is drawn: the gauge shows its header texts and each needle's Value as labels; the needles
// take the gauge's BindingContext so that their Value bindings work.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum NeedleType { Triangle }

    public class SfCircularGauge : ContentView
    {
        public ObservableCollection<Header> Headers { get; } = new ObservableCollection<Header>();
        public ObservableCollection<Scale> Scales { get; } = new ObservableCollection<Scale>();

        /// <summary>
        /// The labels are built only here, so headers or needles added after the last
        /// BindingContext change stay hidden until the next one, unlike Syncfusion's gauge, which
        /// redraws when its collections change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var shown = new StackLayout();
            foreach (var header in Headers)
                shown.Children.Add(new Label { Text = header.Text });
            foreach (var scale in Scales)
                foreach (var needle in scale.Pointers)
                {
                    SetInheritedBindingContext(needle, BindingContext);
                    var value = new Label();
                    value.SetBinding(Label.TextProperty, new Binding(nameof(NeedlePointer.Value), source: needle));
                    shown.Children.Add(value);
                }
            Content = shown;
        }
    }

    public class Header
    {
        public string Text { get; set; }
        public Point Position { get; set; }
        public double TextSize { get; set; }
        public Color ForegroundColor { get; set; }
        public string FontFamily { get; set; }
    }

    public class Scale
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public double StartAngle { get; set; }
        public double SweepAngle { get; set; }
        public double Interval { get; set; }
        public bool ShowLabels { get; set; }
        public bool ShowTicks { get; set; }
        public bool ShowRim { get; set; }
        public double RimThickness { get; set; }
        public double RadiusFactor { get; set; }
        public Color RimColor { get; set; }
        public ObservableCollection<NeedlePointer> Pointers { get; } = new ObservableCollection<NeedlePointer>();
        public ObservableCollection<Range> Ranges { get; } = new ObservableCollection<Range>();
    }

    public class NeedlePointer : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(NeedlePointer), 0d);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double KnobRadius { get; set; }
        public Color KnobStrokeColor { get; set; }
        public double KnobStrokeWidth { get; set; }
        public Color Color { get; set; }
        public Color KnobColor { get; set; }
        public double LengthFactor { get; set; }
        public NeedleType Type { get; set; }
        public double Thickness { get; set; }
    }

    public class Range
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public double Offset { get; set; }
    }
}
