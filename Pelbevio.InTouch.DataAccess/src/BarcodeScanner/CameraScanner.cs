/*
 * Implements a camera-based scanner that always reports itself available and is typed
 * CameraScanner, so the manager picks it only when no hardware scanner is usable. Scanned text is
 * pushed in from outside through ScanCode, which raises ScanCompleted.
 */
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataAccess.BarcodeScanner
{
    internal class CameraScanner : BarcodeScanner, ICameraScanner
    {
        #region Ctor

        public CameraScanner()
        {
            ScannerType = ScannerTypes.CameraScanner;
        }

        #endregion Ctor

        #region BarcodeScanner implementation

        public override bool IsAvailable
        {
            get { return true; }
        }
        public override void Open()
        {
            // Returning early when already opened means the Success status is raised once per
            // transition, not on every call.
            if (IsOpened)
            {
                return;
            }

            base.Open();
            OnScannerStatusChanged(ScannerStatus.Success);
        }
        #endregion BarcodeScanner implementation

        #region Methods

        /// <summary>
        /// Passes the code straight to ScanCompleted without checking whether the scanner is opened
        /// or enabled.
        /// </summary>
        public void ScanCode(string scanCode)
        {
            OnScanCompleted(scanCode);
        }

        #endregion Methods
    }
}
