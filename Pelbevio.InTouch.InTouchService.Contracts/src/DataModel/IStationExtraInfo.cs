/*
 * Adds optional station details that travel as JSON: a tunnel code, a dangerous goods class, route
 * waypoints and tour stop lines, and each of these four properties is marked for opt-in
 * serialization.
 */
using Newtonsoft.Json;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IStationExtraInfo
    {
        /// <summary>
        /// UN code or similar code
        /// </summary>
        [JsonProperty]
        string TunnelCode { get; set; }

        [JsonProperty]
        string DangerGoodsClass { get; set; }

        [JsonProperty]
        IWaypoint[] Waypoints { get; set; }

        [JsonProperty]
        string[] TourStopLines { get; set; }
    }
}
