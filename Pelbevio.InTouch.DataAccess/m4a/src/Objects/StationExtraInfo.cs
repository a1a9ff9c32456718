using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Extra route data for a station.
    /// </summary>
    public class StationExtraInfo : IStationExtraInfo
    {
        public string TunnelCode { get; set; }
        public string DangerGoodsClass { get; set; }
        public IWaypoint[] Waypoints { get; set; }
        // Members of the current service contracts that the M4A server does not send.
        public string[] TourStopLines { get; set; }
    }
}
