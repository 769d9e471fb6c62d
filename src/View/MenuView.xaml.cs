#pragma warning disable 1591

namespace AlsaNex.View {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class MenuView : Xamarin.Forms.ContentPage {
        private readonly AlsaNex.ViewModel.MenuViewModel _viewModel;
        
        public MenuView() {
            NavigationPage.SetHasNavigationBar(this, false);
            this._viewModel = new AlsaNex.ViewModel.MenuViewModel(this.Navigation);
            this.BindingContext = this._viewModel;
            this.InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private async void Logout_Tapped(object sender, EventArgs e)
        {
            if (await this.DisplayAlert(Localization.AppResources.LogoutHeadline,Localization.AppResources.LogoutQuestion,Localization.AppResources.Yes,Localization.AppResources.No))
            {
                Common.AppCache.Instance.Delete("personalview_appearing");
                this._viewModel.Logout();
            }
        } 
    }
}
