/*
 * Image subclass with no added behavior, available for a platform renderer.
 */
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class CustomImage: Image
    {
        public CustomImage()
        {

        }
    }
}
