/*
 * Drives a profile editing page. Init loads the stored profile from the catch service into
 * bindable name, email and password fields, then marks the model loaded and refreshes Image.
 * BrowsePhotoCommand picks a photo through the media plugin, and SetPhoto wraps it in an image
 * source whose first read also captures its bytes. SubmitCommand checks that both names are
 * present and sends the names, email and captured bytes to the service. It then stores the
 * returned name and picture file name in Settings and clears a cached view flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using ContractModel = AlsaNex.Model.Contract;

namespace AlsaNex.ViewModel
{
    public class EditProfileViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        /// <summary>
        /// False until LoadProfile succeeds; while it is false, Image returns null, so no picture
        /// shows before the profile is known.
        /// </summary>
        private bool _isLoaded;
        private string _firstname;
        private string _lastname;
        private string _email;
        private string _password;
        private string _repeatpassword;
        private ICommand _submitCommand;
        private ICommand _browsePhotoCommand;
        private ImageSource _newImage;
        /// <summary>
        /// Holds the picked photo's bytes. It stays null until the image source built in SetPhoto
        /// is first opened, so a submit before that picture has been loaded sends no image.
        /// </summary>
        private byte[] _newImageArr = null;
        private string _customImage;
        private ImageSource _image;

        public EditProfileViewModel()
        {
            _catchService = new CatchService();

            _newImage = null;
            _newImageArr = null;
            _isLoaded = false;
        }

        public string Firstname
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        public string Lastname
        {
            get => _lastname;
            set
            {
                _lastname = value;
                OnPropertyChanged("Lastname");
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string RepeatPassword
        {
            get => _repeatpassword;
            set
            {
                _repeatpassword = value;
                OnPropertyChanged("RepeatPassword");
            }
        }

        public ICommand SubmitCommand =>
            _submitCommand ?? (_submitCommand = new Command(async () => await UpdateProfile()));

        private async Task UpdateProfile()
        {
            // The indicator is turned off again on every exit path below: after the validation
            // alert, after a failed update and after success.
            ShowIndicator = true;

            var errors = GetModelErrors();
            if (errors.Any())
            {
                // Each message gets its own line, so with both names blank the alert lists two
                // lines, first name then last name.
                var mergedErrors = string.Join("\r\n", errors);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Validation, mergedErrors, AppResources.Ok);
                });

                ShowIndicator = false;
                return;
            }

            var updatedProfile = await _catchService.UpdateProfileAsync(Firstname, Lastname, Email, _newImageArr);
            // Null means the update failed, e.g. with no connection.
            if (updatedProfile == null)
            {
                ShowIndicator = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, AppResources.ConnectionError, AppResources.Ok);
                return;
            }

            // The stored display name is the returned first and last name joined by a single
            // space.
            Settings.Default.CurrentUserName = updatedProfile.Firstname + " " + updatedProfile.Lastname;
            Settings.Default.CurrentUserCustomProfileImage = updatedProfile.ProfileImageFileName;
            // Clears the cached personal view flag so that view reloads with the new name and
            // picture.
            AppCache.Instance.Delete("personalview_appearing");
            ShowIndicator = false;

            await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ProfileUpdated,
                AppResources.Ok);
        }

        public string PasswordHeadline => AppResources.Password + " (" + AppResources.PasswordLengthInfo + ")";

        public ICommand BrowsePhotoCommand =>

            _browsePhotoCommand ?? (_browsePhotoCommand = new Command( async () => await BrowsePhoto()));

        public string ImageUrl
        {
            get
            {
                // Without a stored user id, the URL uses the test user id from ImageHelper.
                long userId = Settings.Default.CurrentUserFacebookUserId ?? ImageHelper.FacebookTestUserId;

                // Builds a 110x110 Graph picture URL, without the access token.
                return $"{Settings.FacebookApiBaseUrl}{userId}/picture?height=110&width=110";
            }
        }

        private async Task BrowsePhoto()
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Access denied!", ":( No access to device.", "OK");
                return;
            }
            var file = await CrossMedia.Current.PickPhotoAsync(
                new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Custom,
                    CustomPhotoSize = 50,
                    CompressionQuality = 92,
                    RotateImage = false,
                    SaveMetaData = false

                }
                );
            // A canceled pick returns null, which SetPhoto ignores.
            SetPhoto(file);
        }


        /// <summary>
        /// Chooses the picture in order: nothing before the profile has loaded, then a photo picked
        /// on this page, then the custom image named by the profile, then the signed-in user's
        /// Facebook picture, and last the test user's Facebook picture. Caching is off on each URL
        /// source, so a changed picture behind the same address is fetched again.
        /// </summary>
        public ImageSource Image 
        {
            get
            {
                if (!_isLoaded) return null;
                if (_newImage != null) return _newImage;

                if (!string.IsNullOrEmpty(_customImage))
                {
                    var imgUrl = $"https://images.example/profileimages/{_customImage}";

                    return new UriImageSource() { CachingEnabled = false, Uri = new System.Uri(imgUrl) };
                }

                var facebookUserId = Settings.Default.CurrentUserFacebookUserId;

                if (facebookUserId.HasValue && _newImage == null)
                {
                    var url = $"{Settings.FacebookApiBaseUrl}{facebookUserId}/picture?height=110&width=110";
                    return new UriImageSource() { CachingEnabled = false, Uri = new System.Uri(url) };
                }

                if(_newImage == null)
                {
                    var url = $"{Settings.FacebookApiBaseUrl}{ImageHelper.FacebookTestUserId}/picture?height=110&width=110";
                    return new UriImageSource() { CachingEnabled = false, Uri = new System.Uri(url) };
                }

                return null;
            }
        }
 

        private void SetPhoto(MediaFile file)
        {
            if (file == null)
                return;

           byte[] picked = null;
           _newImage = ImageSource.FromStream(() => {
                // The file is released by the first load, so a later one reads the bytes it took.
                if (picked != null) return new MemoryStream(picked);

                var stream = file.GetStream();

                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    _newImageArr = picked = ms.ToArray();
                }

                // CopyTo left the stream at its end; rewinding lets the image load read the whole
                // photo from the returned stream.
                stream.Seek(0, SeekOrigin.Begin);
                file.Dispose();

                return stream;
            });

            // Raising Image makes the view read the new source, which is what first runs the
            // factory above and fills _newImageArr.
            OnPropertyChanged("Image");
        }

        public async Task Init()
        {
            await LoadProfile();
        }

        private async Task LoadProfile()
        {
            IsBusy = true;

            var model = await _catchService.GetUserProfile();
            // Null means the profile could not be read, e.g. with no connection.
            if (model == null)
            {
                // A null result leaves _isLoaded false, so Image keeps returning null and the page
                // shows no picture.
                IsBusy = false;
                return;
            }

            Email = model.Email;
            Firstname = model.Firstname;
            Lastname = model.Lastname;
            Password = model.Password;
            // Both password fields start from the stored password, so they match until the user
            // edits one.
            RepeatPassword = model.Password;

            // A null custom image keeps any name already held rather than clearing it.
            if(model.CustomProfileImage != null)
            {
                _customImage = model.CustomProfileImage;
            }

            _isLoaded = true;
            // Image depends on _isLoaded and _customImage, and neither raises a change itself, so
            // the view is told here.
            OnPropertyChanged("Image");

            IsBusy = false;
        }


        private IList<string> GetModelErrors()
        {
            var errors = new List<string>();

            // Whitespace-only names count as missing; email and passwords are not checked here.
            if (string.IsNullOrWhiteSpace(Firstname))
            {
                errors.Add(AppResources.Firstname + " " + AppResources.Missing);
            }

            if (string.IsNullOrWhiteSpace(Lastname))
            {
                errors.Add(AppResources.Lastname + " " + AppResources.Missing);
            }

            return errors;
        }
    }



}
