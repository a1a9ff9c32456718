/*
 * Gathers ISsccViewModel entries for a master label, with a flag for an available camera scanner
 * and commands to scan, save, remove all and close.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IMasterLabelViewModel : IViewModelBase
    {
        SmartObservableCollection<ISsccViewModel> Ssccs { get; }
        bool CameraScannerAvailable { get; }
        ICustomCommand ScanCommand { get; }
        ICustomCommand SaveCommand { get; }
        ICustomCommand RemoveAllCommand { get; }
        ICustomCommand CloseCommand { get; }
    }
}
