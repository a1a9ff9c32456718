using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Used by several opt-in interfaces; this JsonProperty is why their Timestamp is serialized.
    /// </summary>
    public interface IXmlTimestamp
    {
        /// <summary>
        /// Timestamp of the element in the XML. Timestamp defines when the change occured last time.
        /// </summary>
        [JsonProperty]
        DateTimeOffset Timestamp { get; set; }
    }
}
