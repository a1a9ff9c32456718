/*
 * Carries a message text and a growing list of named byte-array attachments.
 */
using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class SendMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Starts empty for each instance. AttachmentsList exposes this same list, so readers see
        /// attachments added later.
        /// </summary>
        private readonly IList<KeyValuePair<string, byte[]>> attachmentsList;

        public SendMessageEventArgs(string message)
        {
            this.Message = message;
            this.attachmentsList = new List<KeyValuePair<string, byte[]>>();
        }

        public string Message { get; private set; }

        public IEnumerable<KeyValuePair<string, byte[]>> AttachmentsList
        {
            get { return this.attachmentsList; }
        }

        public void AddAttachment(string attachmentName, byte[] attachmentContent)
        {
            // Appends in call order. Duplicate names are kept, and the byte array is stored by
            // reference.
            this.attachmentsList.Add(new KeyValuePair<string, byte[]>(attachmentName, attachmentContent));
        }
    }
}
