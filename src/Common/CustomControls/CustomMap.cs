/*
 * Map subclass with no added behavior, available for a platform renderer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace AlsaNex.Common.CustomControls
{
    public class CustomMap : Map
    {
        
        public CustomMap()
        {
            
        }
    }
}
