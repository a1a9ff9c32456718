// Stand-in for ZXing.Net.Mobile on Android (not served here): the library's resource ids (which the app's
// Resource class sets) and the scanner. There is no camera preview: while the scanner scans and analyses,
// it decodes the frames a test or the start delivers (DeliverFrame) with ZXing.Net, on the main thread.
using System;
using Android.App;
using Android.OS;
using Android.Views;

namespace ZXing.Mobile
{
    public static class Resource
    {
        public static class Id
        {
            public static int contentFrame;
        }

        public static class Layout
        {
            public static int zxingscanneractivitylayout;
            public static int zxingscannerfragmentlayout;
        }
    }

    public class MobileBarcodeScanner
    {
        private static MobileBarcodeScanner scanning;
        private readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
        private Action<Result> handler;
        private bool analysing;

        public static Application Application { get; private set; }

        public bool UseCustomOverlay { get; set; }

        public View CustomOverlay { get; set; }

        public bool IsTorchOn { get; private set; }

        public static void Initialize(Application application) => Application = application;

        /// <summary>The scanner that scans now, if any.</summary>
        public static MobileBarcodeScanner Current => scanning;

        /// <summary>A camera frame: decoded (on the main thread) while a scanner analyses; false if no code was read.</summary>
        public static bool DeliverFrame(LuminanceSource frame) => AndroidHost.Invoke(() =>
        {
            var scanner = scanning;
            if (scanner == null || !scanner.analysing || !(scanner.reader.Decode(frame) is Result result))
                return false;
            scanner.handler?.Invoke(result);
            return true;
        });

        public void ScanContinuously(Action<Result> scanHandler)
        {
            handler = scanHandler;
            analysing = true;
            scanning = this;
        }

        public void Cancel()
        {
            handler = null;
            if (scanning == this)
                scanning = null;
        }

        public void PauseAnalysis() => analysing = false;

        public void ResumeAnalysis() => analysing = true;

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;
    }
}
