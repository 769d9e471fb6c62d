/*
 * Label that sets its font family to the FontAwesome constant when constructed, so icon glyph
 * strings render as icons.
 */
using AlsaNex.Common.Const;
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class CustomIconLabelAwesome : Label
    {
        public CustomIconLabelAwesome()
        {
            FontFamily = DefaultTypeface;
        }


        public const string DefaultTypeface = "FontAwesome";
        public string IconText { get; set; }
    }
}
