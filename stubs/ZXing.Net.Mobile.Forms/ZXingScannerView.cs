// Stand-in for ZXing.Net.Mobile.Forms (not served here). The scanner view has no camera preview: while
// it scans and analyses, it takes the frames the camera stand-in delivers (Plugin.Media's
// CrossMedia.CameraImages), decodes them with ZXing.Net and raises OnScanResult for each code found.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        public int DelayBetweenContinuousScans { get; set; } = 1000;

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, propertyChanged: (b, o, n) => ((ZXingScannerView)b).OnScanningChanged());
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        /// <summary>
        /// Only stored: no torch is switched here, unlike ZXing.Net.Mobile, whose renderer turns
        /// the camera's torch on and off.
        /// </summary>
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        private readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
        private Task scanning = Task.CompletedTask;

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }

        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }

        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }

        public MobileBarcodeScanningOptions Options { get; set; } = MobileBarcodeScanningOptions.Default;

        /// <summary>
        /// Does nothing here, as there is no camera; in ZXing.Net.Mobile it asks the camera to
        /// focus.
        /// </summary>
        public void AutoFocus()
        {
        }

        private void OnScanningChanged()
        {
            if (IsScanning && scanning.IsCompleted)
            {
                scanning = Task.Run(ScanLoopAsync);
            }
        }

        private async Task ScanLoopAsync()
        {
            while (IsScanning)
            {
                var options = Options ?? MobileBarcodeScanningOptions.Default;
                if (IsAnalyzing && CrossMedia.CameraImages.TryDequeue(out var path))
                {
                    var result = Decode(path, options);
                    if (result != null)
                    {
                        OnScanResult?.Invoke(result);
                        await Task.Delay(options.DelayBetweenContinuousScans);
                    }
                }

                await Task.Delay(Math.Max(options.DelayBetweenAnalyzingFrames, 10));
            }
        }

        private Result Decode(string path, MobileBarcodeScanningOptions options)
        {
            using var bitmap = SKBitmap.Decode(path);
            if (bitmap == null)
            {
                return null;
            }

            // The frame's size is the one resolution this camera offers.
            options.CameraResolutionSelector?.Invoke(new List<CameraResolution> { new CameraResolution { Width = bitmap.Width, Height = bitmap.Height } });
            using var bgra = bitmap.Copy(SKColorType.Bgra8888);
            var source = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            return reader.Decode(source);
        }
    }
}
