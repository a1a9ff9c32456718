/*
 * One message: the underlying IMessage, sender name, text and timestamp, plus two attachment
 * collections, Attachments and MajorAttachments.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IMessageViewModel : IViewModelBase
    {
        IMessage Message { get; }
        string SenderName { get; }
        string Text { get; }
        DateTime Timestamp { get; }
        SmartObservableCollection<IAttachmentViewModel> Attachments { get; }
        SmartObservableCollection<IAttachmentViewModel> MajorAttachments { get; }
    }
}
