/*
 * Hosts a ZXing barcode scanner under a SkiaSharp overlay on a Xamarin.Forms page. Appearing turns
 * on scanning and analysis and starts a five-second autofocus timer. Disappearing stops both and
 * cancels any pending highlight reset. Each scan result is serialized by a lock and a 250 ms
 * readiness flag, then filtered by how close its points lie to the centre of the chosen camera
 * resolution, and passed to the view model. Accepted scans turn the markers green for three
 * seconds; the paint handler draws the dimmed frame and corner markers with paints shared by every
 * instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using Microsoft.AppCenter.Crashes;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

using Device = Xamarin.Forms.Device;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanningPage : ContentPage
    {
        // Alpha values are in six-digit hexadecimal format and range from 00 to FF (0 to 255).
        private const byte Opacity40 = 100; // 40%
        private const byte Opacity50 = 127; // 50%

        /// <summary>
        /// Scales the arm length of the grey secondary corners: with markerDx 81 the secondary arms
        /// are (int)(3.5 * 81) = 283 pixels.
        /// </summary>
        private static float MarkerFactor => 3.5f;

        private static ILog Log { get; } = LogManager.GetLogger(typeof(ScanningPage));

        private static SKColor OverlayBackgroundColor { get; } = Color.Black.ToSKColor().WithAlpha(Opacity40);

        private static SKColor DefaultMarkerColor { get; } = SKColor.Parse("#c4006b"); // Support pink

        private static SKColor SuccessMarkerColor { get; } = SKColor.Parse("#61993b"); // Support green

        private static SKColor SecondaryMarkerColor { get; } = Color.Gray.ToSKColor().WithAlpha(Opacity50);

        private static SKPaint OverlayBackgroundPaint { get; } = new SKPaint { Color = OverlayBackgroundColor };

        /// <summary>
        /// The paints are static and SetMarkerColor changes their colour in place, so every
        /// instance of this page draws with the same marker colour.
        /// </summary>
        private static SKPaint CurrentMarkerPaint { get; } = new SKPaint { Color = DefaultMarkerColor, Style = SKPaintStyle.Stroke, StrokeWidth = 8 };

        private static SKPaint CurrentMiddleMarkerPaint { get; } = new SKPaint { Color = DefaultMarkerColor.WithAlpha(Opacity50), Style = SKPaintStyle.Stroke, StrokeWidth = 4 };

        private static SKPaint SecondaryMarkerPaint { get; } = new SKPaint { Color = SecondaryMarkerColor, Style = SKPaintStyle.Stroke, StrokeWidth = 4 };

        /// <summary>
        /// Static and shared by every instance; UpdateOnDisappearing cancels it so that a pending
        /// three-second reset scheduled by Highlight does not run.
        /// </summary>
        private static CancellationTokenHelper HighlightCancellationTokenHelper { get; } = new CancellationTokenHelper();

        /// <summary>
        /// Half the width and height of the camera resolution, in camera pixels; only the
        /// resolution selector sets it, and AreResultPointsValid reads it.
        /// </summary>
        private static Point ResultCenter { get; set; }

        private readonly object scanningLocker = new object();

        /// <summary>
        /// Guarded by scanningLocker; false for 250 ms after each accepted scan, so repeated frames
        /// of the same code are dropped.
        /// </summary>
        private bool scanningReady = true;

        public ScanningPage()
        {
            // Must run before Inject, because the inject callbacks use Scanner, which
            // InitializeComponent creates.
            this.Initialize();
            PageService.Inject(
                this,
                updateOnAppearing: this.UpdateOnAppearing,
                updateOnDisappearing: this.UpdateOnDisappearing,
                updateOnDeviceOrientationChanged: this.UpdateOnDeviceOrientationChanged);
        }

        /// <summary>
        /// Returning true consumes the back press, so closing is left to the view model's
        /// CloseCommand.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is IScanningViewModel viewModel)
            {
                viewModel.CloseCommand.Execute(null);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the XAML and scanner options on orientation change, unless the event reports a
        /// real screen size change.
        /// </summary>
        private void UpdateOnDeviceOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (e.RealScreenSizeOrientationChange)
            {
                return;
            }

            this.Initialize();
        }

        /// <summary>
        /// The timer keeps repeating while this returns true, so it stops at the first tick after
        /// scanning is switched off.
        /// </summary>
        private bool AutoFocusWhileScanning()
        {
            if (this.Scanner.IsScanning)
            { 
                _ = DeviceEx.InvokeOnMainThreadAsync(this.Scanner.AutoFocus);
                return true;
            }

            return false;
        }

        private void UpdateOnAppearing()
        {
            this.Scanner.IsScanning = true;
            this.Scanner.IsAnalyzing = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(5000), this.AutoFocusWhileScanning);
            (this.BindingContext as IScreenVisibilityAware)?.OnShow();
            this.SetMarkerColor(DefaultMarkerColor);
        }

        private void UpdateOnDisappearing()
        {
            HighlightCancellationTokenHelper.Cancel();
            this.Scanner.IsAnalyzing = false;
            this.Scanner.IsScanning = false;
            (this.BindingContext as IScreenVisibilityAware)?.OnHide();
        }

        private void Initialize()
        {
            this.InitializeComponent();
            this.InitializeScannerOptions();
        }

        private void InitializeScannerOptions()
        {
            var opt = ZXing.Mobile.MobileBarcodeScanningOptions.Default;
            opt.DelayBetweenAnalyzingFrames = 5;
            opt.DelayBetweenContinuousScans = 5;
            // Sorts by width, then height, and takes the first width of at least 720. For example,
            // from 640x480, 1280x720 and 1920x1080 it picks 1280x720, giving ResultCenter (640,
            // 360). If no width reaches 720, it takes the middle entry.
            opt.CameraResolutionSelector = availableResolutions =>
            {
                var resolutions = availableResolutions.OrderBy(r => r.Width).ThenBy(r => r.Height).ToList();
                var resolution = resolutions.FirstOrDefault(r => r.Width >= 720) ?? resolutions[resolutions.Count / 2];
                ResultCenter = new Point(resolution.Width / 2, resolution.Height / 2);
                return resolution;
            };
            this.Scanner.Options = opt;
        }

        private void OnScanResult(Result result)
        {
            lock (this.scanningLocker)
            {
                // Results that arrive while not ready, or whose points are too far from the
                // centre, are dropped without changing any state.
                if (!this.scanningReady || !this.AreResultPointsValid(result.ResultPoints))
                {
                    return;
                }

                this.scanningReady = false;
                var resultText = result.Text;
                // For example, "]C1012345" becomes "012345". Text of three characters or fewer is
                // passed unchanged.
                if (resultText?.Length > 3 && resultText[0] == ']')
                {
                    // Omit this three signs representing the modifier for the EAN128 format
                    resultText = resultText.Substring(3);
                }

                (this.BindingContext as IScanningViewModel)?.ScanCode(resultText);
                this.Highlight();
                // Re-arms scanning after 250 ms on a pool thread, whatever the delay's outcome.
                Task.Delay(250).ContinueWith(t => this.scanningReady = true);
            }
        }

        /// <summary>
        /// Averages the distance of the points from ResultCenter. Since d / (2X) &lt; 0.5 means d
        /// &lt; X, a result passes when the average is below the larger of X and Y. With centre
        /// (640, 360), averages under 640 pass. Null or empty point lists fail.
        /// </summary>
        private bool AreResultPointsValid(System.Collections.Generic.IReadOnlyList<ResultPoint> resultPoints)
        {
            if (resultPoints != null && resultPoints.Any())
            {
                double currentDistance = 0;
                foreach (var resultPoint in resultPoints)
                {
                    currentDistance += ResultCenter.Distance(new Point(resultPoint.X, resultPoint.Y));
                }


                currentDistance /= resultPoints.Count;
                if ((currentDistance / (2 * ResultCenter.X)) < 0.5 || (currentDistance / (2 * ResultCenter.Y)) < 0.5)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Each accepted scan schedules its own reset, so after several quick scans the colour
        /// returns to default three seconds after the first one.
        /// </summary>
        private void Highlight()
        {
            this.SetMarkerColor(SuccessMarkerColor);

            var token = HighlightCancellationTokenHelper.Token;

            try
            {
                // The token is passed to both the delay and the continuation, so cancelling it
                // skips the colour reset and ResetRecentCode.
                Task.Delay(3000, token).ContinueWith(task =>
                {
                    this.SetMarkerColor(DefaultMarkerColor);
                    (this.BindingContext as IScanningViewModel)?.ResetRecentCode();
                }, token);
            }
            catch
            {
                // Only exceptions thrown while scheduling land here; the delayed continuation runs
                // outside this try.
                Log.Debug("Highlighting could not be changed.");
            }
        }

        /// <summary>
        /// Paint colours may be changed from any thread, but the redraw is sent to the main thread.
        /// </summary>
        private void SetMarkerColor(SKColor newColor)
        {
            CurrentMarkerPaint.Color = newColor;
            CurrentMiddleMarkerPaint.Color = newColor.WithAlpha(Opacity50);
            // The redraw is not awaited.
            _ = DeviceEx.InvokeOnMainThreadAsync(() => this.Overlay.InvalidateSurface());
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Draws nothing while scanning is off, so the last frame stays.
            if (!this.Scanner.IsScanning)
            {
                return;
            }

            var info = args.Info;
            var canvas = args.Surface.Canvas;

            int width = info.Width;
            int height = info.Height;
            // The square side is 75% of the shorter edge. For 1080x1920 that gives size 810, dx
            // 135, dy 555 and markerDx 81.
            int size = (int)(0.75 * Math.Min(width, height));

            int markerWidth = size;
            int markerHeight = markerWidth;

            int dx = (int)(0.5f * (width - size));
            int dy = (int)(0.5f * (height - markerHeight));

            int markerDx = (int)(0.1f * size);
            int markerDy = (int)(0.1f * markerHeight);

            var rect = new SKRectI(0, 0, width, height);
            var interotmarkerRect = new SKRectI(dx, dy, size + dx, markerHeight + dy);

            // Four L-shaped corners relative to the square's top-left corner, each arm markerDx or
            // markerDy long.
            string pathSvgOutline = $"M 0 {markerDy}"
                            + $" L 0 0 L {markerDx} 0"
                            + $" M {size - markerDx} 0 L {size} 0 L {size} {markerDy}"
                            + $" M {size} {markerHeight - markerDy} L {size} {markerHeight} L {size - markerDx} {markerHeight}"
                            + $" M {markerDx} {markerHeight} L 0 {markerHeight} L 0 {markerHeight - markerDy}";

            string pathSvgOutlineSecondary = $"M 0 {(int)(MarkerFactor * markerDy)}"
                            + $" L 0 0 L {(int)(MarkerFactor * markerDx)} 0"
                            + $" M {size - (int)(MarkerFactor * markerDx)} 0 L {size} 0 L {size} {(int)(MarkerFactor * markerDy)}"
                            + $" M {size} {markerHeight - (int)(MarkerFactor * markerDy)} L {size} {markerHeight} L {size - (int)(MarkerFactor * markerDx)} {markerHeight}"
                            + $" M {(int)(MarkerFactor * markerDx)} {markerHeight} L 0 {markerHeight} L 0 {markerHeight - (int)(MarkerFactor * markerDy)}";

            // A horizontal line across the square at half its height.
            string middleMarker = $"M 0 {(int)(0.5f * markerHeight)} L {size} {(int)(0.5f * markerHeight)}";

            using (canvas)
            using (var region = new SKRegion())
            using (var rectPath = SKPath.ParseSvgPathData(pathSvgOutline))
            using (var outlinePath = SKPath.ParseSvgPathData(pathSvgOutlineSecondary))
            using (var middlePath = SKPath.ParseSvgPathData(middleMarker))
            {
                // The region is the whole surface minus the square, so only the area outside the
                // frame is dimmed.
                region.SetRect(rect);
                region.Op(interotmarkerRect, SKRegionOperation.Difference);
                canvas.Clear();
                canvas.DrawRegion(region, OverlayBackgroundPaint);
                // Moves the origin to the square's corner so the paths' local coordinates land on
                // the frame.
                canvas.Translate(dx, dy);
                // The grey longer arms are drawn first so the coloured short corners and middle
                // line lie on top.
                canvas.DrawPath(outlinePath, SecondaryMarkerPaint);
                canvas.DrawPath(rectPath, CurrentMarkerPaint);
                canvas.DrawPath(middlePath, CurrentMiddleMarkerPaint);
            }
        }
    }
}
