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
    public sealed class TourStatusEx : XmlTimestamp, ITourStatusEx, IComparable<TourStatusEx>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TourStatusEx()
        {
            // Needed for serialization
        }

        /// <summary>
        /// Constructs tour status from client
        /// </summary>
        /// <param name="sessionId">id of user session</param>
        /// <param name="modificationCounter">used to determine timestamp for client</param>
        /// <param name="gpsData">latitude and longitude</param>
        public TourStatusEx(string sessionId, int? modificationCounter, (decimal, decimal)? gpsData)
        {
            // Only the optional position is null-checked here; the session id and counter are
            // stored as given, including null.
            SessionId = sessionId;
            ModificationCounter = modificationCounter;
            // DateTime.UtcNow converts to a DateTimeOffset with a zero offset. UniqueName embeds
            // this value in the round-trip format, which keeps fractions of a second.
            Timestamp = DateTime.UtcNow;
            // A null gpsData leaves both Latitude and Longitude null, so the two coordinates are
            // always both set or both missing.
            Latitude = gpsData?.Item1;
            Longitude = gpsData?.Item2;
        }

        /// <summary>
        /// UniqueID for tour statuses (prevents inserting of multiples)
        /// </summary>
        public string UniqueName => $"{nameof(ITourStatus)}_{TourId}_{Timestamp:O}";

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
        /// tour ID
        /// </summary>
        public int TourId { get; set; }

        /// <summary>
        /// status to be set
        /// </summary>
        public TourStatus Status { get; set; }

        /// <summary>
        /// tour reference to be filled in upon connection on server
        /// </summary>
        [XmlIgnore]
        public ITour Tour { get; set; }

        /// <summary>
        /// vehicle reference to be filled in upon connection on server
        /// </summary>
        [XmlIgnore]
        public IVehicle Vehicle { get; set; }

        /// <summary>
        /// used only on client for poi and other entries
        /// </summary>
        public string DetailXml { get; set; }

        /// <summary>
        /// Used if additional acknowledgment required or not
        /// </summary>
        public bool Acknowledgment { get; set; }

        /// <summary>
        /// custom data (XML)
        /// </summary>
        public string CustomData { get; set; }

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
        /// Identifier of the Tour status. It should only be used for Offline-mode
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            // Reading Id always throws; UniqueName, built from TourId and Timestamp, is the key
            // that keeps duplicates apart.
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

        #region IComparable<TourStatusEx> implementation

        /// <summary>
        /// Compares this object with another.
        /// </summary>
        /// <param name="other">Other object to be compared.</param>
        /// <returns>Comparison result.</returns>
        public int CompareTo(TourStatusEx other) => Timestamp.CompareTo(other.Timestamp);

        #endregion

        #region Object overrides

        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // TourId is printed under the label Guid, and DetailXml is written out in full, so
            // this line can be long.
            return $"TourStatus Guid {TourId} Text {Status} Timestamp {Timestamp} Acknowledgment {Acknowledgment} xml {DetailXml} ses {SessionId}";
        }

        #endregion
    }
}
