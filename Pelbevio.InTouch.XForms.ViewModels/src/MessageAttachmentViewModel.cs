/*
 * Message variant of AttachmentViewModel: it is never read-only, and saving forwards the media
 * file to the shared message list view model's AttachFileAsync instead of storing it here.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class MessageAttachmentViewModel : AttachmentViewModel, IMessageAttachmentViewModel
    {
        public MessageAttachmentViewModel(IViewModelContext viewModelContext)
                : base(viewModelContext)
        {
        }

        public override bool IsReadOnly => false;

        public override Task SaveAttachmentAsync(ICrossMediaFile mediaFile)
        {
            return ViewModelContext.ViewModelFactory.MessageListViewModel.AttachFileAsync(mediaFile);
        }
    }
}
