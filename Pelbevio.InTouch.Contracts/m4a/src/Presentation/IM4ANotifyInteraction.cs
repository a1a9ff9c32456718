using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the notify dialog.
    /// </summary>
    public interface IM4ANotifyInteraction
    {
        /// <summary>
        /// Is fired when users has acknowledged the notification that a message arrived
        /// </summary>
        event EventHandler<TextMessageEventArgs> MessageConfirmed;

        /// <summary>
        /// Is fired when users has acknowledged the notification that a tour arrived
        /// </summary>
        event EventHandler<TourConfirmationEventArgs> TourConfirmed;

        /// <summary>
        /// Notifies the user about the incoming tours
        /// </summary>
        /// <param name="tours">list of tours to be indicated to the user</param>
        void NotifyTours(IList<ITour> tours);

        /// <summary>
        /// Removes the view with the tour info so user won't be able to see it
        /// </summary>
        void ClearTourInfo();

        /// <summary>
        /// Fires notification that a new message arrived
        /// </summary>
        /// <param name="messages">Messages to be indicated</param>
        /// <param name="messageTemplates">List of possible message templates.</param>
        void NotifyNewMessage(IList<IMessage> messages, string[] messageTemplates);
    }
}
