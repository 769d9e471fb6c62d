// Stand-in for SfSegmentedControl, SfSegmentItem and SelectionChangedEventArgs of the Syncfusion.Buttons.XForms package
// (GAPS.md P.2). The segments are the bound ItemsSource; Select(index) is a user's tap on a segment and raises
// SelectionChanged with that index.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfSegmentItem
    {
        public string Text { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public void Select(int index) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index });
    }
}
