/*
 * Presents one message for display. UpdateAsync takes an IMessage and copies its text, local
 * timestamp and trimmed sender name into bindable properties. It then rebuilds the attachment view
 * models from the message's displayable files. MajorAttachments holds the first three Attachments,
 * recomputed on each change, and raises a property change for itself so bindings refresh. Dispose
 * unhooks both event subscriptions before clearing the collections.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class MessageViewModel : ViewModelBase, IMessageViewModel, IAttachmentAwareViewModel
    {
        private IMessage message;
        private string text;
        private DateTime timestamp;
        private string senderName;

        public MessageViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            Title = Strings.Menu_Messages;
            this.SubscribeAttachmentsEvents();
            MajorAttachments.CollectionChanged += OnMajorAttachmentsCollectionChanged;
        }

        public IMessage Message
        {
            get => message;
            private set
            {
                // A null value is ignored, so Text, Timestamp and SenderName keep their earlier
                // values, including after Dispose sets Message to null.
                if (value == null)
                {
                    return;
                }

                this.SetValue(ref message, value);
                Text = value.Text;
                // Converts the message's offset time to the device's local time zone.
                Timestamp = value.Timestamp.LocalDateTime;
                SenderName = BuildSenderName(value);
            }
        }

        public DateTime Timestamp
        {
            get => timestamp;
            private set => this.SetValue(ref timestamp, value);
        }

        public string Text
        {
            get => text;
            private set => this.SetValue(ref text, value);
        }

        public string SenderName
        {
            get => senderName;
            private set => this.SetValue(ref senderName, value);
        }

        public SmartObservableCollection<IAttachmentViewModel> Attachments { get; } = new SmartObservableCollection<IAttachmentViewModel>();
        public SmartObservableCollection<IAttachmentViewModel> MajorAttachments { get; } = new SmartObservableCollection<IAttachmentViewModel>();

        /// <summary>
        /// Runs after every change to Attachments and replaces MajorAttachments with at most its
        /// first three items.
        /// </summary>
        public async void OnAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshAttachmentsEvents(sender, e);
            await MajorAttachments.UpdateAsync(Attachments.Take(3), false);
        }

        public void OnAttachmentChanged(object sender, Mobile.Contracts.ValueEventArgs<IFile> args)
        {
        }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);
            Message = data as IMessage;

            // Message is null here only if no IMessage was ever set, and then the attachment list
            // is rebuilt from no files.
            var attachedFiles = Message?.AttachedFiles.Where(f => f.IsDisplayable) ?? Enumerable.Empty<IFile>();
            // Cast is lazy, so an item that is not an IMessageAttachmentViewModel throws only when
            // the factory enumerates it.
            var attachmentViewModels = Attachments.Cast<IMessageAttachmentViewModel>();
            await (Attachments?.UpdateAsync(await ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(attachmentViewModels, attachedFiles), false) ?? Task.CompletedTask);
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // Collections and handlers are released only on an explicit Dispose, not from a
            // finalizer.
            if (disposing)
            {
                if (Attachments != null)
                {
                    this.UnSubscribeAttachmentsEvents();
                }
                if (MajorAttachments != null)
                {
                    MajorAttachments.CollectionChanged -= OnMajorAttachmentsCollectionChanged;
                }
                Attachments?.DisposeSafely();
                Attachments?.Clear();

                MajorAttachments?.Clear();

                Message = null;
            }

            base.Dispose(disposing);
        }

        private static string BuildSenderName(IMessage currentMessage)
        {
            // For example, first name " Ann " and last name null give "Ann " and then "Ann". Both
            // names null give an empty string.
            return $"{currentMessage?.SenderFirstName?.Trim() ?? string.Empty} {currentMessage?.SenderLastName?.Trim() ?? string.Empty}".Trim();
        }

        private void OnMajorAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notifies on the property itself so views bound to MajorAttachments are re-evaluated.
            OnPropertyChanged(nameof(MajorAttachments));
        }
    }
}
