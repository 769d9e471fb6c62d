/*
 * Page code-behind that builds its view model from the supplied navigation and makes it the page's
 * binding source before loading the XAML.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterExistingEmailView : ContentPage
    {
        private readonly EnterExistingEmailViewModel _viewModel;
        public EnterExistingEmailView(INavigation navigation)
        {
            _viewModel = new EnterExistingEmailViewModel(navigation);
            // Set before InitializeComponent, so the XAML bindings already have the view model as
            // their source when they are created.
            BindingContext = _viewModel;
            InitializeComponent();
        }
    }
}
