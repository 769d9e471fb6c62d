/*
 * Settings page bound to a new SettingsViewModel, which is set before the XAML is loaded.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            BindingContext = new SettingsViewModel();
            InitializeComponent();
        }
    }
}
