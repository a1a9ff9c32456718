/*
 * Internal event data that pairs a geofence with a string tag; both are stored without null
 * checks.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    internal sealed class GeofenceEventArgs : EventArgs
    {
        public GeofenceEventArgs(string tag, IGeofence geofence)
        {
            this.Tag = tag;
            this.Geofence = geofence;
        }

        public string Tag { get; }

        public IGeofence Geofence { get; }
    }
}
