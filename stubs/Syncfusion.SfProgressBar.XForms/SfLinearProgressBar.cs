// Stand-in for SfLinearProgressBar of the Syncfusion.SfProgressBar.XForms package (GAPS.md P.1): look only.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public enum IndeterminateEasingEffects { SlowInOut, Linear, SinInOut, SlowMotion, Cubic, BounceOut }

    public class SfLinearProgressBar : View
    {
        public double AnimationDuration { get; set; }
        public bool IsIndeterminate { get; set; }
        public Color ProgressColor { get; set; }
        public IndeterminateEasingEffects IndeterminateEasingEffect { get; set; }
    }
}
