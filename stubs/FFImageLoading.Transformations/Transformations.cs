// Stand-in for the FFImageLoading.Transformations package: the transformations the app puts on its images.
// Nothing draws here, so they only say what they are.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation { }

    public class RotateTransformation : ITransformation
    {
        public RotateTransformation(double degrees) => Degrees = degrees;
        public double Degrees { get; }
    }
}
