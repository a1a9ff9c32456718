/*
 * Manages a set of scanners; GetScanners filters by ScannerTypes flags and defaults to All, which
 * is HardwareScanner plus CameraScanner.
 */
using System.Collections.Generic;

namespace Pelbevio.Mobile.Contracts
{
    public interface IBarcodeScannerManager
    {
        bool IsEnabled { get; set; }

        void OpenScanners();

        void CloseScanners();

        IEnumerable<IBarcodeScanner> GetScanners(ScannerTypes scannerTypes = ScannerTypes.All);
    }
}
