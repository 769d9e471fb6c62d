/*
 * Sign-up page bound to a new SignUpViewModel, which is set before the XAML is loaded.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpView : ContentPage
    {
        public SignUpView()
        {
            BindingContext = new SignUpViewModel();
            InitializeComponent();
        }
    }
}
