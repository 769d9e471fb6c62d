using System;
using AlsaNex.Common.Analytics;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailView : ContentPage
    {
        private readonly UserDetailViewModel _userDetailViewModel;

        public UserDetailView(UserDetailViewModel userDetailViewModel)
        {
            _userDetailViewModel = userDetailViewModel;
            InitializeComponent();
            BindingContext = _userDetailViewModel;
        }

        /// <summary>
        /// async void, so the base call and analytics run only after the view model finishes
        /// loading.
        /// </summary>
        protected override async void OnAppearing()
        {
            await _userDetailViewModel.OnAppearingAsync();
            await GoogleAnalyticsHelper.Track(nameof(UserDetailView));


            base.OnAppearing();
        }
 
        public void OnTapGestureRecognizerTapped(object sender, System.EventArgs args)
        {
            if (args is Xamarin.Forms.TappedEventArgs e)
            {
                var imageParameter = e.Parameter;
                // With no parameter the selection is reset to an empty URL and landscape, and the
                // popup is not opened.
                if (imageParameter == null)
                {
                    _userDetailViewModel.SelectedImageUrl = string.Empty;
                    _userDetailViewModel.SelectedImageIsLandscape = true;
                    return;
                }

                var param = imageParameter as Tuple<string, int?, int?>;
                // Item2 and Item3 are compared as width and height, so landscape means height
                // under width, e.g. 800 wide and 600 high. A null on either side makes the lifted
                // comparison false, so a missing size shows as portrait.
                _userDetailViewModel.SelectedImageIsLandscape = param.Item3 < param.Item2;
                _userDetailViewModel.SelectedImageUrl = param.Item1;
                imagePopop.Show();
            }
        }

        void OnPopupImageTapped(object sender, System.EventArgs e)
        {
            // Both flags are cleared so the popup hides whether it was opened by Show or by
            // IsOpen.
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }

        void Button_Clicked(object sender, System.EventArgs e)
        {
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }
    }
}
