/*
 * Holds one driving-status record of a driver, with the session id and modification counter it
 * belongs to, for storage by the XML serializer; instances sort oldest first by Timestamp.
 */
using System;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    public sealed class DrivingPeriodEx : XmlTimestamp, IDrivingPeriodEx, IComparable<DrivingPeriodEx>
    {
        public DrivingPeriodEx()
        {
        }

        /// <summary>
        /// Stamps the current UTC time, so a record created later sorts after earlier ones.
        /// </summary>
        internal DrivingPeriodEx(string sessionId, int id, int? modificationCounter)
        {
            this.Id = id;
            this.SessionId = sessionId;
            this.ModificationCounter = modificationCounter;
            this.Timestamp = System.DateTime.UtcNow;
        }

        /// <summary>
        /// Key built from Id, e.g. Id 7 gives IDrivingPeriod_7.
        /// </summary>
        public string UniqueName => "IDrivingPeriod_" + this.Id;

        public int Id { get; set; }

        public int DriverId { get; set; }

        public string SessionId { get; set; }

        public bool Sent { get; set; }

        public int? ModificationCounter { get; set; }

        public DrivingState Status { get; set; }

        /// <summary>
        /// Driver and the two properties after it are left out of the XML.
        /// </summary>
        [XmlIgnore]
        public IDriver Driver { get; set; }

        [XmlIgnore]
        public DateTime? CreationTimestamp { get; set; }

        [XmlIgnore]
        public string ProcessedByVersion { get; set; }

        /// <summary>
        /// Ascending by Timestamp, so sorting a list puts the oldest record first.
        /// </summary>
        public int CompareTo(DrivingPeriodEx other)
        {
            return this.Timestamp.CompareTo(other.Timestamp);
        }

        public override string ToString()
        {
            return $"DrivingPeriod DriverId {this.DriverId} Status {this.Status} Timestamp {this.Timestamp} ses {this.SessionId} ";
        }
    }
}
