/*
 * A message exchanged with a vehicle, carrying its sender, status and timestamps. Once the object
 * graph is loaded, UpdateParent links the message to its vehicle. It then gathers the attachments
 * from the company's file list by matching each file's message Guid.
 */
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public class Message : IMessage, ICreationTimestamp, IXmlTimestamp
    {
        public Guid Guid { get; set; }

        public int Id { get; set; }

        public int VehicleId { get; set; }

        public string Text { get; set; }

        public string SenderFirstName { get; set; }

        public string SenderLastName { get; set; }

        public bool FromVehicle { get; set; }

        public long? CarloReference { get; set; }

        public IVehicle Vehicle { get; set; }

        public IEnumerable<IMessageStatus> Messagestatuses { get; set; }

        private IList<IFile> attachedFiles;

        /// <summary>
        /// Created lazily on first read, so the property never returns null, even for a message
        /// with no attachments.
        /// </summary>
        public ICollection<IFile> AttachedFiles => attachedFiles ?? (attachedFiles = new List<IFile>());

        public DateTime LastChangeTimestamp { get; set; }

        public IVehicle Sender { get; set; }

        public DateTimeOffset Timestamp { get; set; }
        public DateTime? CreationTimestamp { get; set; }

        public string ProcessedByVersion { get; set; }

        public MessageStatus Status { get; set; }

        public bool NeedsConfirmation { get; set; }

        public void UpdateParent(IVehicle vehicle)
        {
            this.Vehicle = vehicle;
            // Requires Vehicle.Company and its Files to be set. Matches are appended to whatever
            // AttachedFiles already holds.
            foreach (IFile attachedfile in this.Vehicle.Company.Files.Where(f => f.MessageGuid == this.Guid))
            {
                this.AttachedFiles.Add(attachedfile);
            }
        }
    }
}
