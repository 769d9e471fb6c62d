/*
 * Code-behind for a Xamarin.Forms page that builds its own view model, binds to it, and has it
 * load data each time the page appears.
 */
using System;
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfileView
    {
        private readonly EditProfileViewModel _viewModel;

        public EditProfileView()
        {
            _viewModel = new EditProfileViewModel();
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The base OnAppearing runs only after Init completes.
            await _viewModel.Init();
            base.OnAppearing();
        }
    }
}
