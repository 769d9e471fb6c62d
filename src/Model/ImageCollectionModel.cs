/*
 * Bindable holder for one catch image's URL and pixel size, used as an item of LatestItem's image
 * collection; each setter raises change for itself and for FishImageInfo, which packs all three
 * values into one tuple.
 */
using System;
using Xamarin.Forms;

namespace AlsaNex.Model
{
    public class ImageCollectionModel : BindableObject
    {
        string _imageUrl;
        int? _imageWidth;
        int? _imageHeight;

        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                OnPropertyChanged(nameof(ImageUrl));
                OnPropertyChanged(nameof(FishImageInfo));
            }
        }


        public int? ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
                OnPropertyChanged(nameof(ImageWidth));
                OnPropertyChanged(nameof(FishImageInfo));
            }
        }
        
        public int? ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                _imageHeight = value;
                OnPropertyChanged(nameof(ImageHeight));
                OnPropertyChanged(nameof(FishImageInfo));
            }
        }


        
        public bool ShowImage => !string.IsNullOrEmpty(ImageUrl);

        /// <summary>
        /// False when either dimension is null or the image is square; for example 800 wide by 600
        /// high is landscape.
        /// </summary>
        public bool ImageIsLandscape => ImageHeight != null && ImageWidth != null && (ImageWidth > ImageHeight);


        /// <summary>
        /// Rebuilt on every read, so bindings get a fresh tuple after any of the three setters
        /// fires.
        /// </summary>
        public Tuple<string, int?, int?> FishImageInfo => new Tuple<string, int?, int?>(ImageUrl, ImageWidth, ImageHeight);
    }

}
