/*
 * Shared state for status messages that apply a change to a vehicle session through Update. The
 * creating constructor takes a session id and an optional GPS pair, and stamps a new id, the
 * current UTC time and the New state. The copy constructor carries these fields over into another
 * status type.
 */
using System;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// The basic implementation of IGenericStatus
    /// </summary>
    public abstract class GenericStatusBase : IGenericStatus
    {
        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public abstract void Update(IVehicleSession session);

        protected GenericStatusBase()
        {
        }

        protected GenericStatusBase(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
        {
            SessionId = sessionId;
            // Each created status gets a fresh GUID string, so UniqueName differs between statuses
            // even when their data is equal.
            StatusId = Guid.NewGuid().ToString();
            Timestamp = DateTimeOffset.UtcNow;
            TransferStatus = StatusState.New;
            // Without GPS data, both coordinates stay null.
            Latitude = gpsData?.Latitude;
            Longitude = gpsData?.Longitude;
        }

        //copy-constructor
        protected GenericStatusBase(GenericStatusBase status)
        {
            // Identity, timing, state and coordinates are copied, but ModificationCounter and Sent
            // are not and start at their defaults.
            SessionId = status.SessionId;
            StatusId = status.StatusId;
            SentTime = status.SentTime;
            TransferStatus = status.TransferStatus;
            Timestamp = status.Timestamp;
            Latitude = status.Latitude;
            Longitude = status.Longitude;
        }

        #region Implementation of IGenericStatus

        /// <summary>
        /// For example, a SsccScannedStatus with StatusId abc gives SsccScannedStatus_abc.
        /// </summary>
        public string UniqueName => GetType().Name + '_' + StatusId;

        public string SessionId { get; set; }

        public string StatusId { get; set; }

        public DateTimeOffset SentTime { get; set; }

        public StatusState TransferStatus { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public int? ModificationCounter { get; set; }

        public bool Sent { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        #endregion

        public override string ToString()
        {
            return $"{GetType().Name} State {TransferStatus}  StatusId {StatusId}  SessionId {SessionId}  SentTime {SentTime} Timestamp {Timestamp}";
        }
    }
}
