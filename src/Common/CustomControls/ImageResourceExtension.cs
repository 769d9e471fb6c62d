/*
 * XAML markup extension that turns Source, its content property, into an ImageSource. The image is
 * loaded from the embedded resources of the assembly that contains PersonalView.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlsaNex.View;

namespace AlsaNex.Common.CustomControls
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing Source yields null rather than an image source.
            if (Source == null)
                return null;
            var assembly = typeof(PersonalView).GetTypeInfo().Assembly;
            return Xamarin.Forms.ImageSource.FromResource(Source, assembly);
        }
    }
}
