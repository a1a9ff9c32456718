/*
 * Marks the attachment view models that IAttachmentsFactory.CreateChecklistItemAttachmentAsync
 * returns; it adds no members.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemDocumentAttachmentViewModel : IAttachmentViewModel
    {
    }
}
