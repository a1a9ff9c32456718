using System;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// Represents an status with gps, storage and xml info
    /// </summary>
    public sealed class MessageStatusEx : XmlTimestamp, IMessageStatusEx, IComparable<MessageStatusEx>
    {
        /// <summary>
        /// Default constructor. 
        /// </summary>
        public MessageStatusEx()
        {
            // parameter-less constructor is required for de/serialization
        }

        /// <summary>
        /// Constructor to be used when client sends new message status.
        /// </summary>
        /// <param name="sessionId">id of user session</param>
        /// <param name="modificationCounter">used to determine timestamp for client</param>
        /// <param name="gpsData">latitude and longitude</param>
        public MessageStatusEx(string sessionId, int? modificationCounter, (decimal, decimal)? gpsData)
        {
            // Only the optional position is null-checked here; the session id and counter are
            // stored as given, including null.
            SessionId = sessionId;
            ModificationCounter = modificationCounter;
            // DateTime.UtcNow converts to a DateTimeOffset with a zero offset, so statuses made on
            // different clients compare on the same UTC scale.
            Timestamp = DateTime.UtcNow;
            // A null gpsData leaves both Latitude and Longitude null, so the two coordinates are
            // always both set or both missing after this constructor.
            Latitude = gpsData?.Item1;
            Longitude = gpsData?.Item2;
        }

        /// <summary>
        /// UniqueID for messages (prevents inserting of multiples)
        /// </summary>
        public string UniqueName => $"{nameof(IMessageStatus)}_{Guid}";

        /// <summary>
        /// PK of the associated entry in Messages table. Foreign Key is may be true, 
        /// but may be not because the database operation order might be wrong sometimes
        /// Also this table is used by gate, and it does not always have Messages table.
        /// </summary>
        public int MessageId { get; set; }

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
        /// Message reference - to be added on server upon connection
        /// </summary>
        [XmlIgnore]
        public IMessage Message { get; set; }

        /// <summary>
        /// GUID to query messagestatuses for client
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Used as ack or message status
        /// </summary>
        public MessageStatus Status { get; set; }

        /// <summary>
        /// If true, status has ack or has ack comment. Used for update.
        /// </summary>
        public bool Acknowledgment { get; set; }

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
            // Reading Id always throws; callers must identify a status by Guid or UniqueName
            // instead.
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// GPS position of status change
        /// </summary>
        public decimal? Latitude { get; set; }
        
        /// <summary>
        /// GPS position of status change 
        /// </summary>
        public decimal? Longitude { get; set; }


        #region IComparable<MessageStatusEx> implementation

        /// <summary>
        /// Compares this object with another.
        /// </summary>
        /// <param name="other">Other object to be compared.</param>
        /// <returns>Comparison result.</returns>
        public int CompareTo(MessageStatusEx other) => Timestamp.CompareTo(other.Timestamp);

        #endregion

        #region Object overrides
        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // Status is printed under the label Text; log parsers that read this line depend on
            // the labels as written.
            return $"MessageStatus Guid {Guid} Text {Status} Timestamp {Timestamp} Acknowledgment {Acknowledgment} " +
                   $"ses {SessionId}";
        }

        #endregion
    }
}
