using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Waypoint info - only used to draw a waypoint line
    /// </summary>
    public class Waypoint: IWaypoint
    {
        /// <summary>
        /// Float, unlike the decimal position on Vehicle, since these points only draw a line.
        /// </summary>
        public float Longitude { get; set; }
        public float Latitude { get; set; }
    }
}
