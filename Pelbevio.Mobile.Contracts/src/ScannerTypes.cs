using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// None is bit 1 rather than zero, so it is a real flag and is not contained in All (2 | 4 =
    /// 6).
    /// </summary>
    [Flags]
    public enum ScannerTypes
    {
        None = 0b_0000_0001,
        HardwareScanner = 0b_0000_0010,
        CameraScanner = 0b_0000_0100,
        All = 0b_0000_0110,
        Camera = CameraScanner,
        OnDevice = HardwareScanner,
        // BarcodeCollector listens to Blue | Ocr, i.e. to every scanner.
        Blue = HardwareScanner,
        Ocr = CameraScanner,
    }
}
