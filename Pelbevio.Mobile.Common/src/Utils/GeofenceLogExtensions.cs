using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Common.Utils
{
    public static class GeofenceLogExtensions
    {
        /// <summary>
        /// Logs the fence at debug level; a null fence logs nothing.
        /// </summary>
        public static void ToLog(this IGeofence geofence, ILog log)
        {
            if (geofence != null)
            {
                log.DebugFormat("Geofence Long: {0} Lat: {1} Radius: {2} Type {3}", geofence.Longitude, geofence.Latitude, geofence.Radius, geofence.Type);
            }
        }
    }
}
