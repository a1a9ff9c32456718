/*
 * Contract for a barcode scanning screen: scanning, analysis and torch state, torch and close
 * commands, and ScanCode to pass a code in.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IScanningViewModel : IViewModelBase
    {
        bool IsScanning { get; }
        bool IsAnalyzing { get; }
        bool IsTorchOn { get; }
        ICustomCommand ToggleTorchCommand { get; }
        ICustomCommand CloseCommand { get; }
        void ScanCode(string code);
        void ResetRecentCode();
    }
}
