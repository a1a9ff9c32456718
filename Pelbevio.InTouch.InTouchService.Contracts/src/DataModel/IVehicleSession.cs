using System;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Only SessionId, Driver, Vehicle and PushNotification are serialized.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface IVehicleSession
    {
        /// <summary>
        /// Nullable, so a session may exist before a vehicle or driver is bound.
        /// </summary>
        int? VehicleId { get; set; }
        /// <summary>
        /// Login time and session end are not nullable; unset values default to DateTime.MinValue.
        /// </summary>
        DateTime DateLogin { get; set; }
        DateTime DateSessionEnd { get; set; }

        int? DriverId { get; set; }

        [JsonProperty]string SessionId { get; set; }

        /// <summary>
        /// Device details are server-side only.
        /// </summary>
        string Device { get; set; }
        string Simimsi { get; set; }

        /// <summary>
        /// Version which is old "pack version" in vehicle, but can be used 
        /// in future also as the computer/phone version
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Server-side bookkeeping timestamps.
        /// </summary>
        DateTime? CreationTimestamp { get; set; }
        DateTime? LastChangeTimestamp { get; set; }
        /// <summary>
        /// Serializing Vehicle sends its opt-in members, including Login and Pin.
        /// </summary>
        [JsonProperty]IDriver Driver { get; set; }
        [JsonProperty]IVehicle Vehicle { get; set; }
        /// <summary>
        /// Nullable counter; null means no value was recorded.
        /// </summary>
        int? Pending { get; set; }

        /// <summary>
        /// Reused from Vehicle modification counter.
        /// It is changed with the External (Incoming) xmls.
        /// </summary>
        int? ModificationCounter { get; set; }

        /// <summary>
        /// Checksum is kept on the server and not sent.
        /// </summary>
        string FileChecksum { get; set; }

        /// <summary>
        /// Container for push notification data.
        /// </summary>
        [JsonProperty]
        IPushNotificationSettings PushNotification { get; set; }

        /// <summary>
        /// Vorschlag 2 – Rückgabe der Service-URL: 
        /// Diese Info muss allen(!) logisch zusammenhängenden Requests aus einer Session(!) 
        /// im TCP-Header(!) mitgeschickt werden.
        /// Real url of device where connection is made
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// Method generates external URL which is base URL + provided sufix.
        /// 
        /// Base URL is e.g. http://203.0.113.10:8081/app/InTouchService.svc
        /// Provided sufix is e.g. /files/123456789 
        /// Final URL is then: http://203.0.113.10:8081/app/InTouchService.svc/files/123456789
        /// </summary>
        /// <param name="sufix">Provided sufix which should be merged with base URL</param>
        /// <returns>External URL</returns>
        string GetExternalUrl(string sufix);
    }
}
