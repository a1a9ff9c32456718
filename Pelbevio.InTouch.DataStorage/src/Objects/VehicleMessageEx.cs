using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// Represents a vehilce status message.
    /// </summary>
    public sealed class VehicleMessageEx : IVehicleMessageEx, IComparable<VehicleMessageEx>
    {
        /// <summary>
        /// Parameter-less constructor is required for de/serialization
        /// </summary>
        public VehicleMessageEx()
        {
        }

        /// <summary>
        /// Constructor to be used when client sends new message.
        /// </summary>
        /// <param name="sessionId">id of user session</param>
        /// <param name="modificationCounter">used to determine timestamp for client</param>
        public VehicleMessageEx(string sessionId, int? modificationCounter)
        {
            // This class does not derive from XmlTimestamp, so its Timestamp is its own property.
            // Its string twin TimestampXml carries it through XML, like the three status classes.
            SessionId = sessionId;
            ModificationCounter = modificationCounter;
            // DateTime.UtcNow converts to a DateTimeOffset with a zero offset. This timestamp is
            // the only sort key that CompareTo uses. The Guid is not set here, so UniqueName stays
            // built on an empty Guid until a caller assigns one.
            Timestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// UniqueID for messages (prevents inserting of multiples)
        /// </summary>
        public string UniqueName => $"{nameof(IVehicleMessageEx)}_{Guid}";

        /// <summary>
        /// id of user session to be possibly used for timestamp calculation upon client connection
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// only used on client side, used to determine if message to server has been sent successfully
        /// </summary>
        public bool Sent { get; set; }

        /// <summary>
        /// only on client, used to determine timestamp as counter
        /// </summary>
        public int? ModificationCounter { get; set; }

        /// <summary>
        /// vehicle iD
        /// </summary>
        public int VehicleId { get; set; }

        /// <summary>
        /// message body
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Sender's first name, used for offline messages
        /// </summary>
        public string SenderFirstName { get; set; }

        /// <summary>
        /// Sender's last name: used for offline messages
        /// </summary>
        public string SenderLastName { get; set; }

        /// <summary>
        /// MessageStatus of the initial text message/ack
        /// </summary>
        [XmlIgnore]
        public MessageStatus Status { get; set; }

        /// <summary>
        /// Message needs confirmation (status ack)
        /// </summary>
        [XmlIgnore]
        public bool NeedsConfirmation { get; set; }

        /// <summary>
        /// Message to be sent from Vehicle
        /// </summary>
        [XmlIgnore]
        public bool FromVehicle
        {
            // Every instance of this type reports that it comes from the vehicle, whatever was
            // deserialized or assigned.
            get => true;
            // Assignments are accepted and discarded, so code that sets FromVehicle to false still
            // reads back true.
            set { } // Nothing needed
        }

        /// <summary>
        /// optional helper
        /// </summary>
        [XmlIgnore]
        public long? CarloReference { get; set; }

        /// <summary>
        /// optional collections of status changes
        /// </summary>
        [XmlIgnore]
        public IEnumerable<IMessageStatus> Messagestatuses { get; set; }

        /// <summary>
        /// optional collections of files
        /// </summary>
        [XmlIgnore]
        public ICollection<IFile> AttachedFiles { get; set; }

        /// <summary>
        /// optional last status change
        /// </summary>
        [XmlIgnore]
        public DateTime LastChangeTimestamp { get; set; }

        /// <summary>
        /// GUID to query messages and statuses for offline client
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Vehicle reference to be filled in upon connection on server
        /// </summary>
        [XmlIgnore]
        public IVehicle Vehicle { get; set; }

        /// <summary>
        /// Used to determine timestamp for message
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// String form of Timestamp for XML de/serialization
        /// </summary>
        [XmlElement(nameof(Timestamp))]
        public string TimestampXml
        {
            get => Timestamp.ToString("o", CultureInfo.InvariantCulture);
            set => Timestamp = string.IsNullOrEmpty(value)
                ? default(DateTimeOffset)
                : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// Only used on the client.
        /// </summary>
        [XmlIgnore]
        public DateTime? CreationTimestamp { get; set; }

        /// <summary>
        /// Only used on the client.
        /// </summary>
        [XmlIgnore]
        public string ProcessedByVersion { get; set; }

        /// <summary>
        /// Identifier of the Message status. It should only be used for Offline-mode
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            // Both reading and writing Id throw, so no mapper or serializer may touch this
            // property.
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Used for file storage
        /// </summary>
        public string ChecklistStoragePath { get; set; }

        #region IComparable<VehicleMessageEx> implementation

        /// <summary>
        /// Compares this object with another.
        /// </summary>
        /// <param name="other">Other object to be compared.</param>
        /// <returns>Comparison result.</returns>
        public int CompareTo(VehicleMessageEx other) => Timestamp.CompareTo(other.Timestamp);

        #endregion

        #region Object overrides

        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // Text is written in full and may span several lines in a log.
            return $"VehicleMessage Guid {Guid} Text {Text} Timestamp {Timestamp} ses {SessionId} ";
        }

        #endregion
    }
}
