/*
 * Adds a bindable integer rotation to an FFImageLoading CachedImage and applies it as an image
 * transformation. Every change of MyRotation replaces the image's Transformations with a single
 * RotateTransformation at the new value.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace AlsaNex.Common.CustomControls
{
    public class RotatCachedImage : CachedImage
    {
        public static BindableProperty MyRotationProperty =
            BindableProperty.Create(nameof(MyRotation), typeof(int), typeof(RotatCachedImage), 0, BindingMode.OneWay,
                propertyChanged: UpdateRotation);


        public int MyRotation
        {
            get => (int) GetValue(MyRotationProperty);
            set => SetValue(MyRotationProperty, value);
        }

        private static void UpdateRotation(BindableObject bindable, object oldRotation, object newRotation)
        {
            var oldvalue = (int) oldRotation;
            var newValue = (int) newRotation;

            if (!oldvalue.Equals(newValue))
            {
                var image = (RotatCachedImage) bindable;
                var transform = new List<ITransformation>
                {
                    new RotateTransformation(newValue)
                };

                // The whole list is swapped, so transformations set elsewhere are dropped. For
                // example, changing from 0 to 90 leaves only RotateTransformation(90).
                image.Transformations = transform;
            }
        }
    }
}
