/*
 * Marks the attachment view models that IAttachmentsFactory.CreateMessageAttachmentAsync returns;
 * it adds no members.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IMessageAttachmentViewModel : IAttachmentViewModel
    {
    }
}
