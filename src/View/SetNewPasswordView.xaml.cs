/*
 * Password-reset page that builds its own view model from the email, recovery code and navigation
 * it receives.
 */
using AlsaNex.ViewModel.ChangePasswordWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetNewPasswordView : ContentPage
    {
        private readonly SetNewPasswordViewModel _viewModel;
        public SetNewPasswordView(string email, int recoverycode,INavigation navigation)
        {
            _viewModel = new SetNewPasswordViewModel(email, recoverycode, navigation);
            // Set before InitializeComponent, so controls created from the XAML inherit this view
            // model as their binding context.
            BindingContext = _viewModel;
            InitializeComponent();
        }
    }
}
