/*
 * Holds one GPS position of a vehicle, with the session id and modification counter it belongs to,
 * in a form the XML serializer can write. The id constructor stamps the current UTC time, and
 * instances sort oldest first.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    public sealed class GpsDataEx : IGpsDataEx, IComparable<GpsDataEx>
    {
        public GpsDataEx()
        {
        }

        /// <summary>
        /// UtcNow converts to a DateTimeOffset with a zero offset.
        /// </summary>
        public GpsDataEx(string sessionId, long id, int? modificationCounter)
        {
            this.SessionId = sessionId;
            this.Id = id;
            this.ModificationCounter = modificationCounter;
            this.Timestamp = System.DateTime.UtcNow;
        }

        /// <summary>
        /// Key built from Id, e.g. Id 42 gives IGpsData_42.
        /// </summary>
        public string UniqueName => "IGpsData_" + this.Id;

        public long Id { get; set; }

        public int VehicleId { get; set; }

        [XmlIgnore]
        public int? DriverId { get; set; }

        public string SessionId { get; set; }

        public bool Sent { get; set; }

        public int? ModificationCounter { get; set; }

        /// <summary>
        /// Left out of XML because TimestampXml writes it as text in its place, under the element
        /// name Timestamp.
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Text form of <see cref="Timestamp"/> written to the XML list; an empty value leaves the default.
        /// </summary>
        [XmlElement("Timestamp")]
        public string TimestampXml
        {
            // XmlConvert keeps the offset in the text, so a value written here reads back with the
            // same instant and offset.
            get => XmlConvert.ToString(this.Timestamp);
            set => this.Timestamp = string.IsNullOrEmpty(value) ? default(DateTimeOffset) : XmlConvert.ToDateTimeOffset(value);
        }

        public bool Transmitted { get; set; }

        [XmlIgnore]
        public IVehicle Vehicle { get; set; }

        [XmlIgnore]
        public IDriver Driver { get; set; }

        [XmlIgnore]
        public string ProcessedByVersion { get; set; }

        public decimal Longitude { get; set; }

        public decimal Latitude { get; set; }

        [XmlIgnore]
        public DateTime? CreationTimestamp { get; set; }

        /// <summary>
        /// Ascending by Timestamp, so sorting puts the oldest sample first.
        /// </summary>
        public int CompareTo(GpsDataEx other)
        {
            return this.Timestamp.CompareTo(other.Timestamp);
        }

        public override string ToString()
        {
            return $"GPS: Longitude {this.Longitude} Latitude {this.Latitude} Timestamp {this.Timestamp} ses {this.SessionId} ";
        }
    }
}
