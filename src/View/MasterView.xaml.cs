#pragma warning disable 1591

namespace AlsaNex.View {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using NavigationPage = Xamarin.Forms.NavigationPage;
    using Application = Xamarin.Forms.Application;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("View\\MasterView.xaml")]
    public partial class MasterView : Xamarin.Forms.MasterDetailPage {
        
        private readonly AlsaNex.ViewModel.MasterViewViewModel _viewModel;
        
        private readonly NavigationPage _navPage = new NavigationPage();
        
        public MasterView() {
            NavigationPage.SetHasNavigationBar(this, false);
            this._viewModel = new AlsaNex.ViewModel.MasterViewViewModel();
            this.BindingContext = this._viewModel;
            this.Master = this._viewModel.GetMenuPage();
            this.Detail = this._navPage;

            this._navPage.On<iOS>().SetPrefersLargeTitles(false);
            this._navPage.On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);


            if (Device.RuntimePlatform == Device.Android)
            {
                this._navPage.BarBackgroundColor = (Color)Application.Current.Resources["AccentColorGreen"];
                this._navPage.BarTextColor = (Color)Application.Current.Resources["BarTextColorBlack"];
            }
            else
            {
                this._navPage.BarTextColor = (Color)Application.Current.Resources["BarTextColorBlack"];
                this._navPage.BarBackgroundColor = (Color)Application.Current.Resources["ListviewBackgroundColor"];
            }

            this._navPage.PushAsync(this._viewModel.GetDetailPage(AlsaNex.ViewModel.MenuViewOption.PersonalView)).Wait();
            
            this.InitMenuListner();
            this.InitGlobalListners();
        }
        
        private void InitMenuListner() {
            MessagingCenter.Subscribe<AlsaNex.ViewModel.MenuViewModel>(this, "MenuHome", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.PersonalView));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.JoinTournamentViewModel>(this, "MenuHome", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.PersonalView));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.MenuViewModel>(this, "MenuEditTournament", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.MenuEditTournamentView));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "EditProfile", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.EditProfile));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.MenuViewModel>(this, "CreateTournament", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.CreateTournament));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.MenuViewModel>(this, "JoinTournament", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.JoinTournament));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "CreateTournament", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.CreateTournament));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "JoinTournament", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.JoinTournament));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "ShowRegisterCatch", async (sender) => await this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.RegisterCatchStandalone));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "ShowMenu", (sender) => this.ShowMenu());
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "ShowForecast", (sender) => this.ShowForecast());
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel>(this, "ShowSettings", (sender) => this.ShowSettingsMenu());
            MessagingCenter.Subscribe<AlsaNex.ViewModel.OnBoardingViewModel>(this, "CloseOnBoarding", async (sender) => await this.Navigation.PopModalAsync());
        }
        
        public void InitGlobalListners() {
            MessagingCenter.Subscribe<AlsaNex.Repository.CatchService>(this, "UnAuthorized", (sender) => this.HandleUnAuthorized());
            MessagingCenter.Subscribe<AlsaNex.Repository.CatchService, string>(this, "GlobalError", (sender, args) => this.ShowErrorPopup(args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.LatestCatchViewModel, System.Tuple<AlsaNex.Model.TournamentItem, AlsaNex.Model.LatestItem>>(this, "ShowDetailPage", (sender, args) => this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.CatchDetailPage, args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.UserDetailViewModel, System.Tuple<AlsaNex.Model.TournamentItem, AlsaNex.Model.LatestItem>>(this, "ShowDetailPage", (sender, args) => this.ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption.CatchDetailPage, args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalViewModel, int>(this, "EditTournament", async (sender, args) => await this.EditTournament(args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.TournamentBaseViewModel, int>(this, "ShowRegisterCatch", async (sender, args) => await this.ShowRegisterCatch(args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.LatestCatchViewModel, int>(this, "EditCatch", async (sender, args) => await this.EditCatch(args, false));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalLog.PersonalLogFeedViewModel, int>(this, "EditCatch", async (sender, args) => await this.EditCatch(args, true));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.PersonalLog.PersonalLogFeedViewModel, int>(this, "ShowRegisterCatch", async (sender, args) => await this.ShowRegisterCatch(null, true));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.StandingsViewModel, System.Tuple<AlsaNex.Model.TournamentItem, AlsaNex.Model.StandingItem>>(this, "ShowDetailCatcherPage", (sender, args) => this.ChangeCatcherDetailPage(AlsaNex.ViewModel.MenuViewOption.CatchDetailPage, args));
            MessagingCenter.Subscribe<AlsaNex.ViewModel.Tournament.LatestCatchViewModel, AlsaNex.Model.TournamentItem>(this, "ShowTournamentInformation", (sender, args) => this.ShowTournamentInformationPage(args));
        }

        
        private void ShowErrorPopup(string message) 
        {

        }
        
        private void ShowMenu() {
            this.Master = this._viewModel.GetMenuPage();
            this.IsPresented = !this.IsPresented;
        }
        
        private void ShowForecast() {
            this.Master = this._viewModel.GetForecastPage();
            this.IsPresented = !this.IsPresented;
        }
        
        private void ShowSettingsMenu() {
            this.Master = this._viewModel.GetSettingsPage();
            this.IsPresented = !this.IsPresented;
        }
        
        private async System.Threading.Tasks.Task ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption menuOption) {
            Xamarin.Forms.Page newPage = this._viewModel.GetDetailPage(menuOption);
            if ((newPage.GetType() != this._navPage.CurrentPage.GetType())) {
                if ((newPage.GetType() == typeof(RegisterCatchViewStandaloneView))) {
                    this._navPage.On<iOS>().SetPrefersLargeTitles(false);
                    this._navPage.On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);
                }
                
                await _navPage.PopToRootAsync();
                await _navPage.PushAsync(newPage);
                 
            }

            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                this.IsPresented = true;

            } else
            {
                this.IsPresented = false;
            }

            
            this._navPage.On<iOS>().SetPrefersLargeTitles(false);
            this._navPage.On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);

        }
        
        private void HandleUnAuthorized() {
            AlsaNex.Common.Settings.Default.LongLivedFacebookAccessToken = null;
            AlsaNex.Common.Settings.Default.ShortLivedFacebookAccessToken = null;
            AlsaNex.Common.Settings.Default.AppleRefreshToken = null;
            AlsaNex.Common.Settings.Default.AppleIdentityCode = null;
            AlsaNex.Common.Settings.Default.CurrentUserId = null;
            
            if ((Application.Current.MainPage is LoginView) == false) {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    Application.Current.MainPage = new NavigationPage(new LoginView());
                });
            }
        }
        
        private void ChangeDetailPage(AlsaNex.ViewModel.MenuViewOption menuOption, System.Tuple<AlsaNex.Model.TournamentItem, AlsaNex.Model.LatestItem> args) {
            (this.Detail as NavigationPage).PushAsync(this._viewModel.GetCatchDetailPage(args));
        }
        
        private void ChangeCatcherDetailPage(AlsaNex.ViewModel.MenuViewOption menuOption, System.Tuple<AlsaNex.Model.TournamentItem, AlsaNex.Model.StandingItem> args) {
            (this.Detail as NavigationPage).PushAsync(this._viewModel.GetCatcherDetailPage(args));
        }
        
        private void ShowTournamentInformationPage(AlsaNex.Model.TournamentItem args) {
            (this.Detail as NavigationPage).PushAsync(this._viewModel.GetTournamentInformationPage(args));
        }
        
        private async System.Threading.Tasks.Task EditTournament(int tournamentId) {
            var newPage = new SettingEditTournamentView(tournamentId);
            if ((newPage.GetType() != this._navPage.CurrentPage.GetType())) {
                await _navPage.PopToRootAsync();
                await _navPage.PushAsync(newPage);
            }
            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                this.IsPresented = true;

            }
            else
            {
                this.IsPresented = false;
            }
        }
        
        private async System.Threading.Tasks.Task ShowRegisterCatch(int? tournamentId, bool defaultPersonallog = false) {
            var newPage = new RegisterCatchViewStandaloneView(new AlsaNex.UserControls.Photo.AddPhotoControlViewModel(), tournamentId, defaultPersonallog);
            if ((newPage.GetType() != this._navPage.CurrentPage.GetType())) {
                await _navPage.PushAsync(newPage);
            }
            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                this.IsPresented = true;

            }
            else
            {
                this.IsPresented = false;
            }
        }
        
        private async System.Threading.Tasks.Task EditCatch(int catchId, bool isLoadedFromPersonalLog) {
            var newPage = new EditCatchView(new AlsaNex.UserControls.Photo.AddPhotoControlViewModel(), catchId, isLoadedFromPersonalLog);
            if ((newPage.GetType() != this._navPage.CurrentPage.GetType())) {
                await _navPage.PushAsync(newPage);             
            }
            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                this.IsPresented = true;

            }
            else
            {
                this.IsPresented = false;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MasterView));
        }
    }
}
