/*
 * Lets the user zoom and pan the content with pinch, pan and double-tap handlers, scaling between
 * 1 and 4 about the top-left anchor and compensating with translation. CurrentOffset holds the
 * last committed translation: pans add their running total to it, and it is updated when a gesture
 * ends or a double tap animates. While zoomed, paging of a parent PanCardView carousel is switched
 * off. A CachedImage content is reloaded at a resolution that matches the scale.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using PanCardView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomableView : ContentView
    {
        private const double MinScale = 1;
        private const double MaxScale = 4;

        public ZoomableView()
        {
            InitializeComponent();
            CurrentScale = MinScale;
        }

        private double[] CurrentOffset { get; } = new double[2];

        private double StartScale { get; set; }

        private double currentScale;

        private double CurrentScale
        {
            get => currentScale;
            set
            {
                // Every assignment is clamped to the range 1 to 4.
                double newScale = Math.Max(Math.Min(value, MaxScale), MinScale);

                if (Math.Abs(currentScale - newScale) > double.Epsilon)
                    currentScale = newScale;
            }
        }

        private bool Zoomed => Math.Abs(CurrentScale - MinScale) > 0.0;

        private bool IsPinching { get; set; }

        private void SetParentPan(bool active)
        {
            if (Parent is PanCardView.CarouselView carousel)
            {
                carousel.IsPanInteractionEnabled = active;
                carousel.IsPanSwipeEnabled = active;
                carousel.IsUserInteractionEnabled = active;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            switch (e.StatusType)
            {
                // Panning only moves zoomed content, and it is ignored while IsPinching is set.
                case GestureStatus.Running when Math.Abs(Content.Scale - 1) > 0 && !IsPinching:
                    SetTranslation(CurrentOffset[0] + e.TotalX, CurrentOffset[1] + e.TotalY);
                    break;

                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    StoreTranslation();
                    break;

                case GestureStatus.Started:
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
            }
        }

        private async void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            // Every pinch update turns off the parent carousel's panning. It is turned back on at
            // the end only if the scale returned to 1.
            SetParentPan(false);

            switch (e.Status)
            {
                case GestureStatus.Started:
                    IsPinching = true;

                    StartScale = Content.Scale;
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;

                case GestureStatus.Running:
                    // e.Scale is relative to the previous update, so each update adds its change,
                    // weighted by the scale at pinch start.
                    CurrentScale += (e.Scale - 1) * StartScale;
                    CurrentScale = CurrentScale.Clamp(MinScale, MaxScale);

                    Content.Scale = CurrentScale;

                    double renderedX = (Content.X + CurrentOffset[0]) / Width;
                    double deltaX = Width / (Width * StartScale);
                    double originX = (e.ScaleOrigin.X - renderedX) * deltaX;
                    double renderedY = (Content.Y + CurrentOffset[1]) / Height;
                    double deltaY = Height / (Height * StartScale);
                    double originY = (e.ScaleOrigin.Y - renderedY) * deltaY;

                    // originX turns the pinch origin, given as a fraction of the view, into a
                    // fraction of the unscaled content. Shifting by that fraction of the growth in
                    // scaled size keeps that content point where it was at pinch start, until
                    // SetTranslation clamps it.
                    double targetX = CurrentOffset[0] - originX * Content.Width * (CurrentScale - StartScale);
                    double targetY = CurrentOffset[1] - originY * Content.Height * (CurrentScale - StartScale);

                    SetTranslation(targetX, targetY);
                    break;

                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    StoreTranslation();
                    
                    // IsPinching stays set for 100 ms after the pinch, so pan updates that arrive
                    // right after it don't move the content.
                    await SetPinchingAsync(false);
                    
                    SetParentPan(!Zoomed);
                    ReloadImage();
                    break;
            }
        }

        private void OnDoubleTap(object sender, EventArgs e)
        {
            if (Content == null)
                return;

            CurrentScale = Content.Scale > 1 ? MinScale : MaxScale;
            InternalScale();
        }

        private void InternalScale()
        {
            if (Content == null)
                return;

            Content.AnchorX = 0;
            Content.AnchorY = 0;

            // Centers the scaled content. Example: with width 300 and scale 4 the translation is
            // -0.5 * 300 * 3 = -450, half of the 900 overflow.
            double targetX = -0.5 * Content.Width * (CurrentScale - 1);
            double targetY = -0.5 * Content.Height * (CurrentScale - 1);

            // The animations aren't awaited and the target offset is stored at once, so a pan
            // during the 250 ms animation starts from the final values.
            Content.ScaleTo(CurrentScale, 250, Easing.CubicInOut);
            Content.TranslateTo(targetX, targetY, 250, Easing.CubicInOut);

            StoreTranslation(targetX, targetY);
            SetParentPan(!Zoomed);
            ReloadImage();
        }

        private void SetTranslation(double translationX, double translationY)
        {
            if (Content == null)
                return;

            // Keeps the scaled content covering the view. Example: at width 300 and scale 2,
            // TranslationX stays within -300 to 0.
            Content.TranslationX = translationX.Clamp(-Content.Width * (CurrentScale - 1), 0);
            Content.TranslationY = translationY.Clamp(-Content.Height * (CurrentScale - 1), 0);
        }

        private void StoreTranslation()
        {
            if (Content == null)
                return;

            StoreTranslation(Content.TranslationX, Content.TranslationY);
        }

        private void StoreTranslation(double translationX, double translationY)
        {
            CurrentOffset[0] = translationX;
            CurrentOffset[1] = translationY;
        }

        private async Task SetPinchingAsync(bool value)
        {
            await Task.Delay(100);
            IsPinching = value;
        }

        private void ReloadImage()
        {
            if (Content is CachedImage cachedImage)
            {
                // Zoomed content is downsampled to the scaled width in device-independent units,
                // for example 300 * 4 = 1200. At scale 1 it is downsampled to the view size.
                if (Zoomed)
                {
                    cachedImage.DownsampleWidth = Content.Width * CurrentScale;
                    cachedImage.DownsampleToViewSize = false;
                    cachedImage.DownsampleUseDipUnits = true;
                }
                else
                {
                    cachedImage.DownsampleWidth = 0;
                    cachedImage.DownsampleToViewSize = true;
                    cachedImage.DownsampleUseDipUnits = false;
                }

                cachedImage.ReloadImage();
            }
        }
    }
}
