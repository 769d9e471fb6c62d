// Stand-in for SfDatePicker and SfTimePicker of the Syncfusion.XForms.Pickers package (GAPS.md P.2).
// In dialog mode the picker shows nothing until IsOpen (TwoWay by default) turns true; the open dialog is answered
// by Accept(value), which writes Date/Time and closes, or by Cancel(), which only closes; closing writes IsOpen=false.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode { Dialog }
    public enum DateFormat { M_d_yyyy }
    public enum TimeFormat { h_mm_tt }

    // What both pickers share: the open flag, Cancel and the look of the dialog.
    public abstract class DialogPicker : View
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(DialogPicker), false, BindingMode.TwoWay);

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public PickerMode PickerMode { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color OKButtonTextColor { get; set; }
        public Color CancelButtonTextColor { get; set; }
        public Color UnselectedItemTextColor { get; set; }
        public Color ColumnHeaderBackgroundColor { get; set; }
        public Color SelectedItemTextColor { get; set; }

        public void Cancel() => IsOpen = false;
    }

    public class SfDatePicker : DialogPicker
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(SfDatePicker));

        public DateTime? Date { get => (DateTime?)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateFormat Format { get; set; }
        public string DayHeaderText { get; set; }
        public string MonthHeaderText { get; set; }
        public string YearHeaderText { get; set; }

        public void Accept(DateTime date)
        {
            Date = date.Date;
            IsOpen = false;
        }
    }

    public class SfTimePicker : DialogPicker
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), TimeSpan.Zero);

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public TimeFormat Format { get; set; }
        public string HourHeaderText { get; set; }
        public string MinutesHeaderText { get; set; }
        public bool ShowColumnHeader { get; set; } = true;

        public void Accept(TimeSpan time)
        {
            Time = time;
            IsOpen = false;
        }
    }
}
