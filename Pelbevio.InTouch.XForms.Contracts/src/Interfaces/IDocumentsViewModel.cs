/*
 * Documents grouped as a collection of collections of IDocument, with a settable IsRefreshing flag
 * and commands to refresh and to open one.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IDocumentsViewModel : IViewModelBase
    {
        SmartObservableCollection<SmartObservableCollection<IDocument>> Documents { get; }
        bool IsRefreshing { get; set; }
        ICustomCommand RefreshCommand { get; }
        ICustomCommand OpenDocumentCommand { get; }
    }
}
