using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The geofence crossed and the tag it was registered under (public here: IGeofenceProvider raises it).
    /// </summary>
    public sealed class GeofenceEventArgs : EventArgs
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
