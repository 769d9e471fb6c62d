// Stand-in for SfAutoComplete of the Syncfusion.SfAutoComplete.XForms package (GAPS.md P.2).
// A text field: it is a Forms Entry (Text TwoWay by default, TextColor, FontFamily), with the bound DataSource as the
// suggestions a user may type from.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum SuggestionMode { Contains }
    public enum SuggestionBoxPlacement { Auto }

    public class SfAutoComplete : Entry
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete));

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public SuggestionMode SuggestionMode { get; set; }
        public SuggestionBoxPlacement SuggestionBoxPlacement { get; set; }
        public double TextSize { get => FontSize; set => FontSize = value; }
    }
}
