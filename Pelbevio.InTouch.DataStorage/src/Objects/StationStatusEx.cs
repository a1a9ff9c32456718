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
    public sealed class StationStatusEx : XmlTimestamp, IStationStatusEx, IComparable<StationStatusEx>
    {
        /// <summary>
        /// Parameter-less constructor is required for de/serialization
        /// </summary>
        public StationStatusEx()
        {
        }

        /// <summary>
        /// Constructor to be used when client sends new station status.
        /// </summary>
        /// <param name="sessionId">id of user session</param>
        /// <param name="modificationCounter">used to determine timestamp for client</param>
        /// <param name="gpsData">latitude and longitude</param>
        public StationStatusEx(string sessionId, int? modificationCounter, (decimal, decimal)? gpsData)
        {
            // Only the optional position is null-checked here; the session id and counter are
            // stored as given, including null.
            SessionId = sessionId;
            ModificationCounter = modificationCounter;
            // DateTime.UtcNow converts to a DateTimeOffset with a zero offset, so every new status
            // carries a UTC-based timestamp that later orders the statuses.
            Timestamp = DateTime.UtcNow;
            // A null gpsData leaves both Latitude and Longitude null, so the two coordinates are
            // always both set or both missing.
            Latitude = gpsData?.Item1;
            Longitude = gpsData?.Item2;
        }

        /// <summary>
        /// UniqueID for station statuses (prevents inserting of multiples)
        /// </summary>
        public string UniqueName => $"{nameof(IStationStatus)}_{StationId}_{Timestamp:O}";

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
        /// custom data (XML)
        /// </summary>
        public string CustomData { get; set; }

        /// <summary>
        /// loading units exchanged at the station
        /// </summary>
        public string LoadingUnitsExchange { get; set; }

        /// <summary>
        /// status type
        /// </summary>
        public StationStatus Status { get; set; }

        /// <summary>
        /// vehicle ID
        /// </summary>
        public int VehicleId { get; set; }

        /// <summary>
        /// tour ID
        /// </summary>
        public int TourId { get; set; }

        /// <summary>
        /// station ID
        /// </summary>
        public int StationId { get; set; }

        /// <summary>
        /// station reference to be filled in upon connection on server
        /// </summary>
        [XmlIgnore]
        public IStation Station { get; set; }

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
        /// Used when updating Messages from apps
        /// </summary>
        public string DetailXml { get; set; }

        /// <summary>
        /// weight of station
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// first WAB id
        /// </summary>
        public string Wab1 { get; set; }

        /// <summary>
        /// second WAB id
        /// </summary>
        public string Wab2 { get; set; }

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
        /// Identifier of the Station status. It should only be used for Offline-mode
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            // Reading Id always throws; UniqueName, built from StationId and Timestamp, is the key
            // that keeps duplicates apart.
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Used when updating StationStatus, if true, newer status than this will not be created if it does not arrive
        /// </summary>
        public bool PreventNewStatus { get; set; }

        /// <summary>
        /// GPS position of status change
        /// </summary>
        public decimal? Latitude { get; set; }

        /// <summary>
        /// GPS position of status change
        /// </summary>
        public decimal? Longitude { get; set; }


        #region IComparable<StationStatusEx> implementation

        /// <summary>
        /// Compares this object with another.
        /// </summary>
        /// <param name="other">Other object to be compared.</param>
        /// <returns>Comparison result.</returns>
        public int CompareTo(StationStatusEx other) => Timestamp.CompareTo(other.Timestamp);

        #endregion

        #region Object overrides

        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // StationId is printed under the label Guid, and DetailXml is written out in full, so
            // this line can be long.
            return $"StationStatus Guid {StationId} Text {Status} Timestamp {Timestamp} Wab1 {Wab1} Wab2 {Wab2} xml {DetailXml} ses {SessionId}";
        }

        #endregion
    }
}
