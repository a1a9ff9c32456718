using Pelbevio.Mobile.Common.Business;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Linq;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
    /// <summary> The M4A Message presenter. </summary>
    public class M4AMessagePresenter : M4APresenter
    {
        /// <summary> The message interaction. </summary>
        private readonly IMessageInteraction messageInteraction;

        /// <summary> The text selected interaction.</summary>
        private readonly ITextSelectionInteraction textSelectedInteraction;

        /// <summary> The internet communication. </summary>
        private IInternetCommunication internetCommunication;

        /// <summary> The file storage. </summary>
        private IFileStorage fileStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="M4AMessagePresenter"/> class.
        /// </summary>
        /// <param name="interaction"> The corresponding interaction. </param>
        /// <param name="serviceProvider"> The service provider. </param>
        public M4AMessagePresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
            : base(interaction, serviceProvider)
        {
            // The send handler is an async void event handler, so any exception from storage or
            // message creation is not observed by the raiser of SendMessage.
            this.messageInteraction = interaction.GetSubInteraction<IMessageInteraction>();
            this.messageInteraction.SendMessage += this.MessageInteractionSendMessageAsync;

            this.textSelectedInteraction = interaction.GetSubInteraction<ITextSelectionInteraction>();
            this.textSelectedInteraction.TemplateSelected += this.TextSelectedInteractionTemplateSelected;

            // Services arrive through OnServiceConnect, so the fields stay null until the provider
            // connects them; handlers must not assume they are set before that.
            this.BindService<IInternetCommunication>();
            this.BindService<IFileStorage>();
        }

        /// <summary> Dispose the object instance. </summary>
        /// <param name="disposing"> True if is called from dispose, otherwise from destructor. </param>
        protected override void Dispose(bool disposing)
        {
            // Services are unbound before the interaction events are detached, so a send raised in
            // between can still reach a presenter whose service fields are already null.
            this.UnbindService(this.internetCommunication);
            this.UnbindService(this.fileStorage);

            this.messageInteraction.SendMessage -= this.MessageInteractionSendMessageAsync;
            this.textSelectedInteraction.TemplateSelected -= this.TextSelectedInteractionTemplateSelected;
        }

        /// <summary> Action when service is disconnected. </summary>
        /// <param name="serviceType"> Type of the service. </param>
        /// <param name="service"> The service. </param>
        protected override void OnServiceDisconnect(Type serviceType, object service)
        {
            if (typeof(IInternetCommunication) == serviceType && service != null)
            {
                this.internetCommunication.SynchronizationOccurred -= this.InternetCommunicationSynchronizationOccurred;
                this.internetCommunication = null;
            }
            else if (typeof(IFileStorage) == serviceType)
            {
                this.fileStorage = null;
            }
        }

        /// <summary> Action when service is connected. </summary>
        /// <param name="serviceType"> Type of the service. </param>
        /// <param name="service"> The service. </param>
        protected override void OnServiceConnect(Type serviceType, object service)
        {            
            if (typeof(IInternetCommunication) == serviceType && service != null)
            {
                this.internetCommunication = (IInternetCommunication)service;
                this.internetCommunication.SynchronizationOccurred += this.InternetCommunicationSynchronizationOccurred;
                // Runs the sync handler once right away so messages and templates already held by
                // the service are shown and confirmed without waiting for the next
                // synchronization.
                this.InternetCommunicationSynchronizationOccurred(null, EventArgs.Empty);
            }
            else if (typeof(IFileStorage) == serviceType && service != null)
            {
                this.fileStorage = (IFileStorage)service;
            }
        }

        /// <summary>
        /// Sends a message.
        ///
        /// </summary>
        /// <param name="sender">The sender.</param><param name="e">The event arguments.</param>
        private async void MessageInteractionSendMessageAsync(object sender, SendMessageEventArgs e)
        {
            // The message is created before attachments are stored because each stored file is
            // tied to the message by its Guid.
            var internetCommunication = this.internetCommunication;
            var fileStorage = this.fileStorage;
            if (internetCommunication == null || (fileStorage == null && e.AttachmentsList.Any()))
            {
                return;
            }

            IMessage message = internetCommunication.CreateNewMessage(e.Message);

            foreach (var file in e.AttachmentsList)
            {
                // Entries with an empty name or null content are skipped silently; the message is
                // still sent with the remaining attachments.
                if (!string.IsNullOrEmpty(file.Key) && file.Value != null)
                {
                    var fileFromM4A = await fileStorage.AddNewFileAsync(-1L, -1L, file.Key, -1L, FileType.DispatcherMessage, false, file.Value, message.Guid);
                    message.AttachedFiles.Add(fileFromM4A);
                }
            }

            // The second argument is true here and false after synchronization, so the view can
            // tell a local send from a server refresh.
            this.messageInteraction.Update(internetCommunication.AccessMessageData(), true);
        }

        /// <summary>
        /// Updates the messages.
        ///
        /// </summary>
        /// <param name="sender">The sender.</param><param name="e">The event arguments.</param>
        private void InternetCommunicationSynchronizationOccurred(object sender, EventArgs e)
        {   
            // A snapshot array is taken so confirming messages and updating the view work on the
            // same set even if the service changes its data meanwhile.
            var messages = this.internetCommunication.AccessMessageData()?.ToArray();
            if (messages != null)
            {
                foreach (var message in messages.Where((message) => message.NeedsConfirmation))
                {
                    // Every message that needs confirmation is acknowledged on each
                    // synchronization until the service stops flagging it.
                    this.internetCommunication.AcknowledgeMessage(message.Guid);
                }

                this.RunOnUiThread(() => this.messageInteraction.Update(messages, false));
            }

            // The configuration is read again inside the UI callback, so the templates shown are
            // those current when the callback runs, not when it was queued.
            var internetCommunication = this.internetCommunication;
            if (internetCommunication?.AccessConfiguration() != null)
            {
                this.RunOnUiThread(() => this.textSelectedInteraction.Update(internetCommunication.AccessConfiguration().MessageTemplates));
            }
        }

        /// <summary>
        /// Updates the template.
        ///
        /// </summary>
        /// <param name="sender">The sender.</param><param name="e">The event arguments.</param>
        private void TextSelectedInteractionTemplateSelected(object sender, TextSelectedEventArgs e)
        {
            this.messageInteraction.AddTemplate(e.Template);
        }
    }
}
