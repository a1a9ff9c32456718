/*
 * A checklist item that collects documents: the Attachments collection, AttachDocumentCommand to
 * add one, IsAddAttachmentEnabled to gate that, and ErrorText with ShowErrorMessage to tell
 * whether to display it.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemDocumentViewModel : IChecklistItemViewModel
    {
        SmartObservableCollection<IAttachmentViewModel> Attachments { get; }
        bool IsAddAttachmentEnabled { get; }
        string ErrorText { get; }
        bool ShowErrorMessage { get; }
        ICustomCommand AttachDocumentCommand { get; }
    }
}
