/*
 * Builds the onboarding page from compiled XAML and binds it to a view model.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingView : ContentPage
    {
        public OnBoardingView()
        {
            InitializeComponent();
            // Each new page gets its own view model instance.
            BindingContext = new OnBoardingViewModel();
        }
    }
}
