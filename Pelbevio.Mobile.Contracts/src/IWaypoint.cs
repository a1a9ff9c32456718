/*
 * Point whose two float coordinates are the only members Json.NET serializes, because OptIn
 * requires [JsonProperty] on each one.
 */
using Newtonsoft.Json;

namespace Pelbevio.Mobile.Contracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IWaypoint
    {
        [JsonProperty]
        float Longitude { get; }

        [JsonProperty]
        float Latitude { get; }
    }
}
