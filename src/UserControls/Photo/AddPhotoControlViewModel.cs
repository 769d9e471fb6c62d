/*
 * Holds up to two photo slots, each with an image source for display and the photo's bytes.
 * Gallery picks go to a fixed slot, while camera shots go to the first empty slot, or to slot 1
 * when both are full. Both paths ask for camera and storage permission when needed, initialize the
 * media plugin, then hand the file to SetPhoto. SetPhoto builds a deferred image source that
 * copies the bytes into the slot only when the view first loads the image. DeleteAddedPhoto clears
 * one slot, and any failure while picking or shooting ends in an alert.
 */
using AlsaNex.ViewModel.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using AlsaNex.Localization;

namespace AlsaNex.UserControls.Photo
{

    public class AddPhotoControlViewModel : BindableViewModel
    {
        private ImageSource _image1;
        private ImageSource _image2;
        private string _photoName;
        private ICommand _browsePhoto1Command;
        private ICommand _browsePhoto2Command;
        private ICommand _takePhotoCommand;

        public int? Image1Height { get; set; }

        public int? Image1Width { get; set; }

        public int? Image2Height { get; set; }

        public int? Image2Width { get; set; }

        /// <summary>
        /// Filled by the stream factory built in SetPhoto, not when the photo is picked, so it
        /// stays null until the view first loads Image1.
        /// </summary>
        public byte[] Image1Arr { get; set; }

        public byte[] Image2Arr { get; set; }


        /// <summary>
        /// Also raises HasImage1, since that value is computed from Image1 and has no setter of its
        /// own to notify bindings.
        /// </summary>
        public ImageSource Image1
        {
            get { return _image1; }
            set
            {
                _image1 = value;
                OnPropertyChanged(nameof(Image1));
                OnPropertyChanged(nameof(HasImage1));
            }
        }

        public ImageSource Image2
        {
            get { return _image2; }
            set
            {
                _image2 = value;
                OnPropertyChanged(nameof(Image2));
                OnPropertyChanged(nameof(HasImage2));
            }
        }

        public string PhotoName
        {
            get { return _photoName; }
            set
            {
                _photoName = value;
                OnPropertyChanged(nameof(PhotoName));
            }
        }

        public bool HasImage1 => Image1 != null;

        public bool HasImage2 => Image2 != null;

        public ICommand BrowsePhoto1Command
        {
            get
            {
                // The command is built once and cached, so every binding reads the same instance;
                // BrowsePhoto catches its own exceptions, so none escape the async lambda.
                return _browsePhoto1Command ?? (_browsePhoto1Command = new Command(async () =>
                {
                    await BrowsePhoto(1);
                }));
            }
        }

        public ICommand BrowsePhoto2Command
        {
            get
            {
                return _browsePhoto2Command ?? (_browsePhoto2Command = new Command(async () =>
                {
                    await BrowsePhoto(2);
                }));
            }
        }

        public ICommand TakePhotoCommand
        {
            get
            {
                return _takePhotoCommand ?? (_takePhotoCommand = new Command(async () =>
                 {
                     await TakePhoto();
                 }));
            }
        }

        /// <summary>
        /// Resets the image, bytes and size of one slot; any position other than 1 or 2 changes
        /// nothing.
        /// </summary>
        public void DeleteAddedPhoto(int imagePosition)
        {
            if (imagePosition == 1)
            {
                this.Image1 = null;
                this.Image1Arr = null;
                this.Image1Height = null;
                this.Image1Width = null;
            }
            else if (imagePosition == 2)
            {
                this.Image2 = null;
                this.Image2Arr = null;
                this.Image2Height = null;
                this.Image2Width = null;
            }
        }

        private async Task BrowsePhoto(int imagePosition)
        {
            try
            {
                PermissionStatus statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                PermissionStatus statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                // Permission is requested only when either one is missing, and the flow goes on
                // whatever the request returns.
                if (statusCamera != PermissionStatus.Granted || statusStorage != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                }
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("Access denied!", ":( No access to device.", "OK");
                    return;
                }

                // With PhotoSize.Custom, CustomPhotoSize 50 scales the photo to half size, and
                // CompressionQuality 92 sets the JPEG quality; the result is null if the user
                // cancels.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Custom,
                    CustomPhotoSize = 50,
                    CompressionQuality = 92,
                    RotateImage = true,
                    SaveMetaData = false
                });


                SetPhoto(file, imagePosition);
            }
            catch
            {
                // Every exception from permissions, the plugin or SetPhoto ends here; nothing is
                // rethrown to the command.
                await Application.Current.MainPage.DisplayAlert("Oops! ;(", "Somethin went wrong. Try again!", "OK");
            }
        }

        public string AddPhotosTitle => AppResources.AddPhotosTitle.ToUpper();

        private async Task TakePhoto()
        {
            try
            {
                PermissionStatus statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                PermissionStatus statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (statusCamera != PermissionStatus.Granted || statusStorage != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                }
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Custom,
                    CustomPhotoSize = 50,
                    CompressionQuality = 92,
                    SaveToAlbum = true,
                    RotateImage = true,
                    SaveMetaData = false
                });

                // Slot choice, traced: slot 1 empty gives 1; slot 1 full and slot 2 empty gives 2;
                // both full gives 1, replacing the first photo.
                int imagePosition = (!HasImage1) ?  1 : (!HasImage2) ? 2 : 1;


                SetPhoto(file,imagePosition);

            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Oops! ;(", "Somethin went wrong. Try again!", "OK");
            }
        }

        /// <summary>
        /// A null file, as from a cancelled pick, leaves every slot unchanged. IsBusy covers only
        /// the assignment, because the stream factory runs later, when the image loads.
        /// </summary>
        private void SetPhoto(MediaFile file, int imagePosition)
        {
            if (file != null)
            {
                IsBusy = true;
                byte[] picked = null;
                // The factory runs on each load of the image, not here. Only the first run reads
                // the file.
                var imgSource = ImageSource.FromStream(() =>
                   {
                       // The file is released by the first load, so a later one reads the bytes
                       // it took.
                       if (picked != null) return new MemoryStream(picked);

                       var stream = file.GetStreamWithImageRotatedForExternalStorage();

                       using (MemoryStream memoryStream = new MemoryStream())
                       {
                           // CopyTo leaves the stream at its end, so the seek below rewinds it and
                           // the image loader can read the whole photo.
                           stream.CopyTo(memoryStream);
                           if (imagePosition == 1)
                           {
                               // The same array goes to the slot and to the closure, so later
                               // loads and the slot share one copy.
                               Image1Arr = picked = memoryStream.ToArray();
                           }
                           else
                           {
                               Image2Arr = picked = memoryStream.ToArray();
                           }
                       }
                       stream.Seek(0, SeekOrigin.Begin);
                       // The media file is released once its stream has been read into memory.
                       // Only the returned stream stays open, for the loader to consume.
                       file.Dispose();
                       return stream;
                   });

                // Any position other than 1 lands in slot 2.
                if (imagePosition == 1)
                {
                    Image1 = imgSource;
                }
                else
                {
                    Image2 = imgSource;
                }
                IsBusy = false;
            }
        }
    }
}
