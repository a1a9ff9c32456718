/*
 * Writes a geofence's longitude, latitude, radius and type to the given log at debug level, and
 * does nothing for a null geofence.
 */
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Common.Gps
{
    using Pelbevio.Mobile.Contracts.Logger;

    public static class GeofenceLogExtensions
    {
        public static void ToLog(this IGeofence geofence, ILog log)
        {
            if (geofence != null)
            {
                log.DebugFormat("Geofence Long: {0} Lat: {1} Radius: {2} Type {3}", geofence.Longitude, geofence.Latitude, geofence.Radius, geofence.Type);
            }
        }
    }
}
