// Stand-in for the Microcharts package: the chart data the app builds (entries with value, colour and labels).
// Nothing draws here; Microcharts.Forms' ChartView holds the chart.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public class ChartEntry
    {
        public ChartEntry(float value) => Value = value;
        public float Value { get; }
        public SKColor Color { get; set; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();
        public float LabelTextSize { get; set; }
    }

    public class DonutChart : Chart { }
    public class BarChart : Chart { }
}
