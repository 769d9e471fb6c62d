using AlsaNex.ViewModel.Tournament;
using Plugin.Media;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailView : ContentPage
    {
        private async void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            try
            {
                // Disables the page so repeated taps can't start a second check while the awaits
                // below are pending; the finally block re-enables it even if a check throws.
                Device.BeginInvokeOnMainThread(() => this.IsEnabled = false);
                var vm = (UserDetailViewModel)BindingContext;
                // Short-circuits, so permissions are only requested once media is initialized and
                // photo picking is supported.
                if (await CrossMedia.Current.Initialize() &&
                        CrossMedia.Current.IsPickPhotoSupported &&
                            await UserUtils.CheckPermissionsAsync(true))
                {
                    PictureUtil.TakePicture = false;
                    // CommandParameter is bound to the tapped row's FishImageInfo.
                    vm.OpenDetailCommand.Execute(((TapGestureRecognizer)sender).CommandParameter);

                }
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => this.IsEnabled = true);
            }
        }
    }
}
