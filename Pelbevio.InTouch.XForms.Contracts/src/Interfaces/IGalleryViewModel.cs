/*
 * A gallery over attachments where the settable Position picks the one shown. It has flags for
 * sync state and animated auto-navigation, and commands to delete an attachment and to close.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IGalleryViewModel : IViewModelBase
    {
        SmartObservableCollection<IAttachmentViewModel> Attachments { get; }
        int Position { get; set; }
        bool IsSynced { get; }
        bool IsAutoNavigatingAnimationEnabled { get; }
        ICustomCommand DeleteAttachmentCommand { get; }
        ICustomCommand CloseCommand { get; }
    }
}
