/*
 * Contract for a view model that owns a collection of attachment view models and reacts when one
 * of them, or the collection, changes.
 */
using System.Collections.Specialized;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IAttachmentAwareViewModel
    {
        SmartObservableCollection<IAttachmentViewModel> Attachments { get; }
        /// <summary>
        /// Has the shape of EventHandler&lt;ValueEventArgs&lt;IFile&gt;&gt;, so it can be
        /// subscribed to each attachment's AttachmentChanged event.
        /// </summary>
        void OnAttachmentChanged(object sender, ValueEventArgs<IFile> args);
        /// <summary>
        /// Has the NotifyCollectionChangedEventHandler shape, suited to handling changes to the
        /// Attachments collection.
        /// </summary>
        void OnAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
    }
}
