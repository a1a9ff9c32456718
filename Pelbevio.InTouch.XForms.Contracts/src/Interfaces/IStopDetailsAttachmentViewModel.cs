/*
 * Attachment view model for stop details, adding no members.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IStopDetailsAttachmentViewModel : IAttachmentViewModel
    {
    }
}
