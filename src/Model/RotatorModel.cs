/*
 * Pairs a translated caption with an image that is loaded from an embedded resource.
 */
using AlsaNex.Common;
using Xamarin.Forms;

namespace AlsaNex.Model
{
    public class RotatorModel
    {
        private string _imagename;
        private string _imageText;
        private string _prefix = "AlsaNex.Graphics.";

        public RotatorModel(string imageString, string translatedImageText)
        {
            _imagename = imageString;
            _imageText = translatedImageText;
        }

        public string ImageText
        {
            get { return _imageText; }
        }

        public ImageSource Image
        {
            // The resource name is the fixed "AlsaNex.Graphics." prefix followed by the given
            // name, and a new ImageSource is created on every read.
            get { return ImageSource.FromResource(_prefix + _imagename); }
        }
    }
}
