// Stand-in for the Xamarin.Forms C# Markup extensions (Xamarin.Forms.Markup): fluent helpers that set a binding
// or the Grid attached properties and return their receiver.
namespace Xamarin.Forms.Markup
{
    public static class MarkupExtensions
    {
        public static T Bind<T>(this T target, BindableProperty property, string path = ".", BindingMode mode = BindingMode.Default)
            where T : BindableObject
        {
            target.SetBinding(property, new Binding(path, mode));
            return target;
        }

        public static T Row<T>(this T view, int row) where T : BindableObject { Grid.SetRow(view, row); return view; }
        public static T Column<T>(this T view, int column) where T : BindableObject { Grid.SetColumn(view, column); return view; }
        public static T RowSpan<T>(this T view, int span) where T : BindableObject { Grid.SetRowSpan(view, span); return view; }
        public static T ColumnSpan<T>(this T view, int span) where T : BindableObject { Grid.SetColumnSpan(view, span); return view; }
    }
}
