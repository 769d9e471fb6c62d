/*
 * A Xamarin.Forms content page whose layout comes from its paired XAML markup.
 */
using Xamarin.Forms;

namespace AlsaNex.View.Base
{
    public partial class View : ContentPage
    {
        public View()
        {
            // Builds the XAML content, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
