using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the message dialog.
    /// </summary>
    public interface IMessageInteraction
    {
        /// <summary>
        /// Fired when the user requests to go back to the main menu.
        /// </summary>
        event EventHandler HomeRequest;

        /// <summary>
        /// Fired when the user requests to go to the template dialog.
        /// </summary>
        event EventHandler TemplateRequest;

        /// <summary>
        /// Fired when the user requests to send a message.
        /// </summary>
        event EventHandler<SendMessageEventArgs> SendMessage;

        /// <summary>
        /// Gets or sets wether the keyboard is activated.
        /// </summary>
        bool KeyboardIsActivated { get; set; }

        /// <summary>
        /// Displays the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Updates the list of displayed messages.
        /// </summary>
        /// <param name="messages">List of messages to update with.</param>
        /// <param name="scrollToEnd">Weather to scroll to the end after the update.</param>
        void Update(IEnumerable<IMessage> messages, bool scrollToEnd);

        /// <summary>
        /// Adds a message template. Should be called before the dialog is shown, in order to get it updated in the message dialog if it is currently shown.
        /// </summary>
        /// <param name="messageTemplate">The template to be added.</param>
        void AddTemplate(string messageTemplate);
    }
}
