// Stand-in for the Microcharts.Forms package: the view that shows a Microcharts.Chart. Nothing draws here;
// it holds the bound chart and asks for a new layout whenever the chart is replaced.
using Xamarin.Forms;

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart),
            typeof(ChartView), null, propertyChanged: (b, o, n) => ((ChartView)b).InvalidateMeasure());

        public Chart Chart { get => (Chart)GetValue(ChartProperty); set => SetValue(ChartProperty, value); }
    }
}
