/*
 * Main menu state: whether driving periods are visible, the driving state icon, and which tab is
 * shown, plus a command for the driving status and a call that shows the scanning tab.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IMainMenuViewModel : IViewModelBase
    {
        bool AreDrivingPeriodsVisible { get; }
        ImageSource DrivingStateIcon { get; }
        bool IsDocumentsTab { get; }
        bool IsScanningTab { get; }
        ICustomCommand ShowDrivingStatusCommand { get; }
        void ShowScanningTab();
    }
}
