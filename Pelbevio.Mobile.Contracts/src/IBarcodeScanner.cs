/*
 * Barcode scanner that reports scanned text through ScanCompleted and status through
 * ScannerStatusChanged, with open, close, enable and disable controls and a continuous-read
 * switch.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public interface IBarcodeScanner
    {
        event EventHandler<ValueEventArgs<string>> ScanCompleted;

        event EventHandler<ValueEventArgs<ScannerStatus>> ScannerStatusChanged;

        ScannerTypes ScannerType { get; }

        bool IsAvailable { get; }

        bool IsEnabled { get; }

        bool IsContinuousRead { get; set; }

        void Open();

        void Close();

        void Enable();

        void Disable();
    }
}
