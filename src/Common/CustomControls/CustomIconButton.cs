/*
 * Button subclass with no added behavior, usable as a separate renderer target.
 */
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class CustomIconButton:Button
    {
        public CustomIconButton()
        {
            
        }
    }
}
