/*
 * Screen state for working through an IDocumentScanning. It holds the pages as an observable
 * collection, the current page and a settable position, the scanning state, and remove and cancel
 * commands. Result is a Task<bool>, the same type INavigationService.ShowDocumentScanningPageAsync
 * returns.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IDocumentScanningViewModel : IViewModelBase
    {
        IDocumentScanning Scanning { get; }
        SmartObservableCollection<IDocumentPage> Pages { get; }
        IDocumentPage CurrentPage { get; }
        int CurrentPosition { get; set; }
        DocumentScanningState DocumentScanningState { get; }
        ICustomCommand RemoveCommand { get; }
        ICustomCommand CancelCommand { get; }
        Task<bool> Result { get; }
    }
}
