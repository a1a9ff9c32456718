/*
 * Keeps an attachment-aware view model's handlers attached to its attachment collection and to
 * each attachment in it. SubscribeAttachmentsEvents hooks the collection and its current items,
 * and UnSubscribeAttachmentsEvents removes those handlers. RefreshAttachmentsEvents takes
 * collection change events and moves the item handlers from removed items to added ones.
 */
using System.Collections.Specialized;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public static class AttachmentAwareViewModelEx
    {
        public static void SubscribeAttachmentsEvents(this IAttachmentAwareViewModel model)
        {
            var attachments = model?.Attachments;
            if (attachments == null)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription when this is called again, as
            // the Reset branch below does.
            attachments.CollectionChanged -= model.OnAttachmentsCollectionChanged;
            attachments.CollectionChanged += model.OnAttachmentsCollectionChanged;

            foreach (var attachment in attachments)
            {
                attachment.AttachmentChanged -= model.OnAttachmentChanged;
                attachment.AttachmentChanged += model.OnAttachmentChanged;
            }
        }

        public static void UnSubscribeAttachmentsEvents(this IAttachmentAwareViewModel model)
        {
            var attachments = model?.Attachments;
            if (attachments == null)
            {
                return;
            }

            attachments.CollectionChanged -= model.OnAttachmentsCollectionChanged;

            foreach (var attachment in attachments)
            {
                attachment.AttachmentChanged -= model.OnAttachmentChanged;
            }
        }

        public static void RefreshAttachmentsEvents(this IAttachmentAwareViewModel model, object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Move keeps the same items in the collection, so no handlers need to change.
            if (model == null || e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }

            if (e.OldItems != null)
            {
                foreach (var attachment in e.OldItems)
                {
                    if (attachment is IAttachmentViewModel attachmentViewModel)
                    {
                        attachmentViewModel.AttachmentChanged -= model.OnAttachmentChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var attachment in e.NewItems)
                {
                    if (attachment is IAttachmentViewModel attachmentViewModel)
                    {
                        attachmentViewModel.AttachmentChanged += model.OnAttachmentChanged;
                    }
                }
            }

            // A Reset does not report the cleared items, so the whole current collection is
            // resubscribed; the remove-then-add pattern prevents duplicate handlers.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                model.SubscribeAttachmentsEvents();
            }
        }
    }
}
