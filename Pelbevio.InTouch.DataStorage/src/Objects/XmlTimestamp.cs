using System;
using System.Xml.Serialization;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// Base for the status classes. Timestamp is hidden from XmlSerializer, and its round-trip
    /// string form is written under the element name Timestamp instead.
    /// </summary>
    public class XmlTimestamp
    {
        /// <summary>
        /// Message timestamp on client (it affects sort order in sessions).
        /// Client only sends a counter to the server, in which case Timestamp is DateTimeOffset.MinValue
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Message timestamp on client (it affects sort order in sessions): property only used for xml
        /// </summary>
        [XmlElement("Timestamp")]
        public string TimestampForXml
        {
            // The "o" format keeps all seven fractional-second digits and the offset, so a value
            // parsed back compares equal to the original. A value with a zero offset is written
            // ending in +00:00.
            get => Timestamp.ToString("o");
            // Parse uses the current culture and throws on null or on text it cannot read. A
            // missing element never calls this setter, so Timestamp then stays at its default,
            // DateTimeOffset.MinValue.
            set => Timestamp = DateTimeOffset.Parse(value);
        }
    }
}
