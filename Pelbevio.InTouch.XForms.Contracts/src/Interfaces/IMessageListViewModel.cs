/*
 * A message list: the messages, a settable request to scroll to the last one, an async call to
 * mark messages read, and one to attach an ICrossMediaFile.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IMessageListViewModel : IViewModelBase
    {
        SmartObservableCollection<IMessageViewModel> Messages { get; }
        bool ScrollToLastMessageRequested { get; set; }
        Task MarkMessagesAsReadAsync();
        Task AttachFileAsync(ICrossMediaFile mediaFile);
    }
}
