/*
 * Code-behind for the page where a recovery code is entered. It builds its view model from the
 * given email and navigation, binds it, and keeps a shared settings flag true only while the page
 * is showing.
 */
using AlsaNex.Common;
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Xaml.XamlCompilationOptions;

namespace AlsaNex.View
{
    [XamlCompilation(Compile)]
    public partial class EnterRecoverCodeView
    {
        private readonly EnterRecoverCodeViewModel _viewModel;

        public EnterRecoverCodeView(string email, INavigation navigation)
        {
            _viewModel = new EnterRecoverCodeViewModel(email, navigation);
            // Set before InitializeComponent so XAML bindings find the view model when they are
            // created.
            BindingContext = _viewModel;
            InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            Settings.Default.IsLastActivePageEnterRecoveryCode = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Cleared here so the flag stays false after the page leaves the screen.
            Settings.Default.IsLastActivePageEnterRecoveryCode = false;
            base.OnDisappearing();
        }
    }
}
