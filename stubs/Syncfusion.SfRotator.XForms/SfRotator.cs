// Stand-in for SfRotator of the Syncfusion.SfRotator.XForms package (GAPS.md P.1).
// Each item of ItemsSource becomes a slide made from ItemTemplate with the item as its BindingContext; the slides
// stand one under another in Content (no swiping or auto-play here), rebuilt when the source or its items change.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public enum NavigationDirection { Horizontal }
    public enum NavigationStripMode { Dots }
    public enum NavigationStripPosition { Bottom }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator),
            propertyChanged: (b, o, n) => ((SfRotator)b).SourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        DataTemplate itemTemplate;
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; Build(); } }
        public bool EnableAutoPlay { get; set; }
        public int NavigationDelay { get; set; }
        public NavigationDirection NavigationDirection { get; set; }
        public NavigationStripMode NavigationStripMode { get; set; }
        public NavigationStripPosition NavigationStripPosition { get; set; }

        void SourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null) oldSource.CollectionChanged -= ItemsChanged;
            if (newSource != null) newSource.CollectionChanged += ItemsChanged;
            Build();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            var slides = new StackLayout();
            if (ItemsSource != null && itemTemplate != null)
                foreach (var item in ItemsSource)
                {
                    var slide = (View)itemTemplate.CreateContent();
                    slide.BindingContext = item;
                    slides.Children.Add(slide);
                }
            Content = slides;
        }
    }
}
