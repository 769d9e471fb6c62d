/*
 * Builds the view state for one catch in a list: the constructor reads a Catch once and fills
 * title, relative date, weather text and icon, the catcher's profile image, up to two catch images
 * with a device-dependent collection height, like state and position visibility. Most values are
 * snapshots taken at construction; ShowMenu, PeakArea, PeekAreaInsets and HasMultipleItems are
 * recomputed from CatchItem and ImageCollection on each read. Settings.Default.CurrentUserId
 * decides ownership, likes, menu access and position visibility.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;

namespace AlsaNex.Model
{
    public class LatestItem:BindableObject
    {
        bool _showWeatherInfo;
        /// <summary>
        /// Height kept when the catch has no images; otherwise SetFishImageCollectionHeight
        /// replaces it.
        /// </summary>
        private int _imageCollectionHeight = 400;

        /// <summary>
        /// isNew adds a localized prefix to RegDate; publicPosition false hides coordinates from
        /// everyone but the owner; tournamentAdminId also grants that user the menu.
        /// </summary>
        public LatestItem(Catch thecatch, bool isNew, bool publicPosition, long? facebookUserId, string userCustomProfileImage, int? tournamentAdminId)
        {
            this.Id = thecatch.Id;
            this.Title = this.GetTitle(thecatch);
            this.IsNew = isNew;
            this.Nickname = thecatch.Usernickname.ToUpperInvariant();
            this.Weather = GetWeather(thecatch);
            this.RegDate = isNew ? $"({AppResources.New}) " + this.GetRegdate(thecatch) : this.GetRegdate(thecatch);
            // Must be set before IsPositionVisible runs on the next line, because that method
            // reads it.
            TournamentHidePosition = !publicPosition;
            ShowPosition = this.IsPositionVisible(thecatch);
            ShowImageIcon = !string.IsNullOrEmpty(thecatch.Image);
            CatchItem = thecatch;

            // Profile image of the catcher rather than of the catch, chosen by ImageHelper from
            // the custom image or the Facebook id at large size.
            ImageUrl = ImageHelper.GetOtherUserProfileImageUrl(userCustomProfileImage, facebookUserId, ImageHelper.ImageSize.Large);
            ImageCollection = new ObservableCollection<ImageCollectionModel>();

            // Image is added before Image2, so the first item is the primary image and it alone
            // decides the collection height.
            if (!string.IsNullOrEmpty(thecatch.Image) || !string.IsNullOrEmpty(thecatch.Image2))
            {
                if (!string.IsNullOrEmpty(thecatch.Image))
                {
                    ImageCollection.Add(new ImageCollectionModel
                    {
                        ImageHeight = thecatch.ImageHeight,
                        ImageWidth = thecatch.ImageWidth,
                        ImageUrl = thecatch.Image,
                    });
                }

                if (!string.IsNullOrEmpty(thecatch.Image2))
                {
                    ImageCollection.Add(new ImageCollectionModel
                    {
                        ImageHeight = thecatch.Image2Height,
                        ImageWidth = thecatch.Image2Width,
                        ImageUrl = thecatch.Image2,
                    });
                }


                // Called only inside this branch because the method reads ImageCollection.First(),
                // which needs at least one item.
                SetFishImageCollectionHeight();

                ImageCollectionVisible = true;
            }

            IsCurrentUserCatch = thecatch.UserId == Settings.Default.CurrentUserId;

            // Liked when any like on the catch came from the current user.
            IsLikedByUser = thecatch.Likes.Any(l => l.CatchLikerCatcherId == Settings.Default.CurrentUserId);

            LikeCount = thecatch.Likes.Count;

            // Set once here; with zero likes the count stays hidden.
            ShowLikeCount = LikeCount > 0;

            TournamentAdminId = tournamentAdminId;

            // Fills the separate weather fields and icon, alongside the Weather string already
            // built by GetWeather.
            SetWeather(thecatch);

            IsDisqualified = thecatch.Disqualified;
        }


        /// <summary>
        /// Height from the first image and the device idiom: phone gives 200 for landscape and 400
        /// otherwise, other idioms give 400 for landscape and 800 otherwise; portrait, square or
        /// unknown-size images count as not landscape.
        /// </summary>
        private void SetFishImageCollectionHeight()
        {
            var model = ImageCollection.First();
            int height = 800;


            if (Device.Idiom == TargetIdiom.Phone)
            {
                
                if (model.ImageIsLandscape)
                {
                    height = 200;
                }
                else
                {
                    height = 400;
                }

            }
            else
            {
                
                if (model.ImageIsLandscape)
                {
                    height = 400;
                }
            }



            ImageCollectionHeight = height;
        }
        /// <summary>
        /// Same rules as CatchFeedItem.RegDate: minutes or hours for catches registered today,
        /// otherwise a yyyyMMdd HH:mm local timestamp.
        /// </summary>
        private string GetRegdate(Catch catchItem)
        {
            var regdate = catchItem.Registered.ToLocalTime();
            var timespan = DateTime.Now.ToLocalTime().Subtract(regdate);
            if (timespan.Hours < 1 && regdate.Date == DateTime.Now.Date)
            {
                return $"{timespan.Minutes} min.";
            }
            else if (timespan.Hours >= 1 && regdate.Date == DateTime.Now.Date)
            {
                return $"{timespan.Hours} h.";
            }

            return regdate.ToString("yyyyMMdd HH:mm");
        }

        /// <summary>
        /// One-line weather summary; without wind speed it returns NoWeatherData even if other
        /// readings exist. Example: temperature 12.4, wind 10 and pressure 1013.6 print as "12c,
        /// 4.5 m/s (direction), clouds, 1014 hPa".
        /// </summary>
        private string GetWeather(Catch catchItem)
        {
            var wind = catchItem.WindSpeed == null ? string.Empty : (catchItem.WindSpeed * 0.44704m).Value.ToString("0.0");
            var clouds = catchItem.Cloudiness == null ? string.Empty : GetCloudiness(catchItem.Cloudiness.Value);
            var temp = catchItem.Temperature == null ? string.Empty : catchItem.Temperature?.ToString("0");
            var windDirection = catchItem.WindDirection == null ? string.Empty : GetWindDirection(catchItem.WindDirection.Value);
            var barometer = catchItem.Pressure == null ? string.Empty : catchItem.Pressure.Value.ToString("#");

            if (string.IsNullOrEmpty(wind))
            {
                return AppResources.NoWeatherData;
            }

            return $"{temp}c, {wind} m/s ({windDirection}), {clouds}, {barometer} hPa";
        }

        private void SetWeather(Catch catchItem)
        {
            // Cloudiness above 80 shows a cloud, below 20 a sun, and 20 to 80 keeps the
            // cloud-with-sun default; for example 85 gives Cloud, 10 gives Sun, 50 keeps the
            // default.
            int cloudyLimit = 80;
            int sunnyLimit = 20;

            WeatherIcon = IconFontAwesome.CloudWithSun;

            // Missing wind speed is treated as no weather data at all: every value shows a dash
            // and the weather block is hidden.
            if (catchItem.WindSpeed == null)
            {
                WeatherWind = "-";
                WeatherTemperature = "-";
                WeatherBarometer = "-";
                ShowWeatherInfo = false;
                return;
            }

            ShowWeatherInfo = true;
            WeatherTemperature = UnitExtensions.TemperatureToLocal(catchItem.Temperature);
            // Wind speed gets the same 0.44704 factor as in GetWeather before UnitExtensions
            // formats it together with the direction text.
            WeatherWind = UnitExtensions.WindToLocal(catchItem.WindSpeed * 0.44704m, UnitExtensions.WindDegreesToText(catchItem.WindDirection));
            WeatherBarometer = UnitExtensions.BarometerToLocal(catchItem.Pressure);

            // A null Cloudiness makes both lifted comparisons false, so the default icon remains.
            if (catchItem.Cloudiness > cloudyLimit)
            {
                WeatherIcon = IconFontAwesome.Cloud;
            }

            if (catchItem.Cloudiness < sunnyLimit)
            {
                WeatherIcon = IconFontAwesome.Sun;
            }
        }

        /// <summary>
        /// Title shape: "fish weight, length" when both exist, "fish weight " with weight only,
        /// "fish length" with length only, and "fish " when neither is set.
        /// </summary>
        private string GetTitle(Catch c)
        {
            var builder = new StringBuilder();
            builder.Append(c.Fishtype.ToLocalFishname() + " ");
            if (c.Weight != null)
            {
                builder.Append(UnitExtensions.WeightToLocal(c.Weight));
                if (c.Length != null)
                {
                    builder.Append(",");
                }

                builder.Append(" ");
            }

            if (c.Length != null)
            {
                // Length goes through ToInch and then gets its unit suffix from WithLengthUnit.
                builder.Append($"{c.Length.ToInch()}".WithLengthUnit());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Same bands as CatchFeedItem.GetCloudiness: below 50 Sunshine, 50 up to 75 PartlyCloud,
        /// anything else Cloudy.
        /// </summary>
        public static string GetCloudiness(decimal percentage)
        {
            if (percentage >= 0 && percentage < 50)
            {
                return AppResources.Sunshine;
            }
            else if (percentage >= 50 && percentage < 75)
            {
                return AppResources.PartlyCloud;
            }

            return AppResources.Cloudy;
        }

        /// <summary>
        /// Same quadrants as CatchFeedItem.GetWindDirection: 135 and 225 both count as South, 315
        /// as North.
        /// </summary>
        private static string GetWindDirection(decimal degrees)
        {
            if (degrees >= 315 || degrees < 45)
            {
                return AppResources.North;
            }

            if (degrees < 135 && degrees >= 45)
            {
                return AppResources.East;
            }

            if (degrees <= 225 && degrees >= 135)
            {
                return AppResources.South;
            }
            return AppResources.West;
        }

        /// <summary>
        /// Position shows only when both Long and Lat exist; if the tournament hides positions,
        /// only the catch owner still sees it.
        /// </summary>
        private bool IsPositionVisible(Catch catchItem)
        {
            if (catchItem.Long != null && catchItem.Lat != null)
            {

                if (TournamentHidePosition)
                {

                    if (catchItem.UserId == Settings.Default.CurrentUserId)
                    {
                        return true;
                    }

                    return false;
                }


                return true;
            }

            return false;

        }


        public bool ShowWeatherInfo
        {
            get
            {
                return _showWeatherInfo;
            }
            set
            {
                _showWeatherInfo = value;
                OnPropertyChanged(nameof(ShowWeatherInfo));
            }
        }

        public string WeatherTemperature { get; set; }

        public string WeatherWindIcon => IconFontAwesome.Wind;

        public string WeatherWind { get; set; }

        public string WeatherBarometerIcon => IconFontAwesome.Barometer;

        public string WeatherBarometer { get; set; }

        public string WeatherIcon { get; set; }

        public string ImageUrl { get; }

        public ObservableCollection<ImageCollectionModel> ImageCollection { get; set; }

        public int Id { get; set; }

        public bool IsNew { get; set; }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public string RegDate { get; set; }

        public string Nickname { get; set; }

        public string Weather { get; set; }

        public bool ShowPosition { get; set; }

        public bool IsCurrentUserCatch { get; set; }

        /// <summary>
        /// Open to the catch owner and to the tournament admin; a null TournamentAdminId never
        /// equals the user id, so then only the owner gets it.
        /// </summary>
        public bool ShowMenu => Settings.Default.CurrentUserId == CatchItem.UserId || Settings.Default.CurrentUserId == TournamentAdminId;

        bool _isLikedByUser;
        public bool IsLikedByUser
        {
            get
            {
                return _isLikedByUser;
            }
            set
            {
                _isLikedByUser = value;
                OnPropertyChanged(nameof(IsLikedByUser));
            }
        }

        bool _showLikeCount;
        public bool ShowLikeCount
        {
            get
            {
                return _showLikeCount;
            }
            set
            {
                _showLikeCount = value;
                OnPropertyChanged(nameof(ShowLikeCount));
            }
        }

        int _likeCount;

        public int LikeCount
        {
            get
            {
                return _likeCount;
            }
            set
            {
                _likeCount = value;
                OnPropertyChanged(nameof(LikeCount));
                // Also notifies ShowLikeCount so bindings on it re-read when the count changes.
                OnPropertyChanged(nameof(ShowLikeCount));
            }
        }

        bool _isDisqualified;

        public bool IsDisqualified 
        { 
            get
            {
                return _isDisqualified;
            }
            set
            {
                _isDisqualified = value;
                OnPropertyChanged(nameof(IsDisqualified));
            }
        }

        public bool ShowImageIcon { get; set; }

        bool _imageCollectionVisible;

        private string title;
        public bool ImageCollectionVisible
        {
            get
            {
                return _imageCollectionVisible;
            }
            set
            {
                _imageCollectionVisible = value;
                OnPropertyChanged(nameof(ImageCollectionVisible));
            }
        }

        public Catch CatchItem { get; set; }

        /// <summary>
        /// Right margin of 10 whenever there is at least one image, otherwise none.
        /// </summary>
        public Thickness PeakArea
        {
            get
            {
                if (!ImageCollection.Any())
                {
                    return new Thickness(0, 0, 0, 0);
                }

                return new Thickness(0, 0, 10, 0);
            }
        }

        /// <summary>
        /// Inset of 10 only with two or more images, so a single image gets no peek inset.
        /// </summary>
        public int PeekAreaInsets
        {
            get
            {
                if (!ImageCollection.Any() || ImageCollection.Count <= 1)
                {
                    return 0;
                }

                return 10;
            }
        }
        public int ImageCollectionHeight {
            get
            {
                return _imageCollectionHeight;
            }
            set {
                _imageCollectionHeight = value;
                OnPropertyChanged(nameof(ImageCollectionHeight));
            }
        }

        public bool TournamentHidePosition { get; set; }

        public int? TournamentAdminId { get; set; }

        public string FishImageUrl { get; set; }

        public string FishImage2Url { get; set; }

        public bool ShowImage => !string.IsNullOrEmpty(FishImageUrl);
        /// <summary>
        /// Same two-or-more condition as PeekAreaInsets.
        /// </summary>
        public bool HasMultipleItems => ImageCollection.Any() && ImageCollection.Count > 1;
    }
}
