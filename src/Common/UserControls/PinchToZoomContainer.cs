/*
 * Wraps a single Content view, lets the user zoom it with a pinch, and lets the user move it with
 * a pan while it is zoomed. Both gestures write Content's Scale and Translation. Each gesture
 * saves the final translation in xOffset and yOffset when it completes, so the next gesture starts
 * where the last one left off. Scale never drops below 1, and Reset returns everything to the
 * unzoomed, centred state.
 */
using System;
using AlsaNex.Common.Extensions;
using Xamarin.Forms;

namespace AlsaNex.Common.UserControls
{
    public class PinchToZoomContainer : ContentView
    {
        private double xOffset;
        private double yOffset;
        private double currentScale = 1;
        private double startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            var panGesture = new PanGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            panGesture.PanUpdated += PanGesture_PanUpdated;

            GestureRecognizers.Add(panGesture);
            GestureRecognizers.Add(pinchGesture);
        }

        /// <summary>
        /// The anchors go back to the centre because a pinch moves them to the top-left corner.
        /// </summary>
        public void Reset()
        {
            this.currentScale = 1;
            this.startScale = 1;
            this.xOffset = 0;
            this.yOffset = 0;
            this.Content.AnchorX = 0.5;
            this.Content.AnchorY = 0.5;
            this.Content.TranslationX = 0;
            this.Content.TranslationY = 0;
            this.Content.Scale = 1;
        }

        protected override void OnChildMeasureInvalidated()
        {
            //This method is over-ridden to avoid the child re-measured invalidated to not let size position chnage
        }

        private void PanGesture_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Panning is ignored at normal zoom, so an unzoomed view cannot be moved.
            if (Content.Scale == 1)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    
                    // Translate and ensure we don't pan beyond the wrapped user interface element bounds.
                    var deltaX = (e.TotalX * this.Scale) + xOffset;
                    var deltaY = (e.TotalY * this.Scale) + yOffset;

                    // The limits use the screen size from App. For example, with a 400-wide screen
                    // and content 400 wide at scale 2, newWidth is 800, so deltaX is held between
                    // -600 and 200.
                    var newWidth = Content.Width * Content.Scale;
                    var newHeight = Content.Height * Content.Scale;
                    var exceedApplicationWdt = newWidth > App.ScreenWidth;
                    var exceedApplicationHgt = newHeight > App.ScreenHeight;

                    if (exceedApplicationWdt)
                    {
                        var minX = ((newWidth - (App.ScreenWidth / 2)) * -1);
                        var maxX = Math.Min(App.ScreenWidth / 2, (newWidth / 2));
                        if (deltaX < minX)
                            deltaX = minX;
                        if (deltaX > maxX)
                            deltaX = maxX;
                    }
                    else
                    {
                        // On any axis where the content is no larger than the screen, the content
                        // is pinned at 0.
                        deltaX = 0;
                    }

                    if (exceedApplicationHgt)
                    {
                        var minY = ((newHeight  - (App.ScreenHeight / 2)) * -1);
                        var maxY = Math.Min(App.ScreenHeight / 2, newHeight  / 2);
                        if (deltaY < minY)
                            deltaY = minY;
                        if (deltaY > maxY)
                            deltaY = maxY;
                    }
                    else
                    {
                        deltaY = 0;
                    }

                    Content.TranslationX = deltaX;
                    Content.TranslationY = deltaY;
                    break;
                case GestureStatus.Completed:
                    // Only Completed saves the offset; Running always adds the gesture's total
                    // movement to the saved value.
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Anchoring at the top-left makes scaling grow the view right and down; the
                // translation below moves it back so the pinch point stays in place.
                startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Scale grows by the pinch step, weighted by the scale at the start of the
                // gesture, and is held at 1 or more.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);

                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                // ScaleOrigin is a fraction of this container. Subtracting the content's rendered
                // offset as a fraction and rescaling gives the pinch point as a fraction of the
                // content.
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // For example, with content 300 wide at scale 2, the X translation stays within
                // -300..0.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);
                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
