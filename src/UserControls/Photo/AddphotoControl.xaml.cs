/*
 * Code-behind for a photo control that copies the loaded size of two cached images into its view
 * model and deletes a photo by position after the user confirms. Every handler reads the view
 * model by casting BindingContext, so that must already be an AddPhotoControlViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Syncfusion.SfRotator.XForms;
using AlsaNex.Localization;

namespace AlsaNex.UserControls.Photo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPhotoControl
    {
        public AddPhotoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A BindingContext of any other type makes this cast throw.
        /// </summary>
        private AddPhotoControlViewModel ViewModel => (AddPhotoControlViewModel)BindingContext;

        private void CachedImage1_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            if (sender is CachedImage)
            {
                // Records the image's current size as reported by the successful load.
                ViewModel.Image1Height = e.ImageInformation.CurrentHeight;
                ViewModel.Image1Width = e.ImageInformation.CurrentWidth;
            }
        }

        private void CachedImage2_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            if (sender is CachedImage)
            {
                ViewModel.Image2Height = e.ImageInformation.CurrentHeight;
                ViewModel.Image2Width = e.ImageInformation.CurrentWidth;
            }
        }

        public async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            if (args is TappedEventArgs tapargs)
            {
                // DisplayAlert returns false for Cancel, which leaves the photo untouched.
                if(!await (Application.Current.MainPage.DisplayAlert(AppResources.Delete, AppResources.Confirm, AppResources.Ok, AppResources.Cancel)))
                {
                    return;
                }
                // The tap parameter must be integer text: "2" gives position 2, and anything else
                // makes int.Parse throw.
                int imagePosition = int.Parse(tapargs.Parameter.ToString());
                this.ViewModel.DeleteAddedPhoto(imagePosition);
            }
        }

    }
}
