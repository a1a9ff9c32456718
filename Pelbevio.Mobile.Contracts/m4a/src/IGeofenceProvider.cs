using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Watches geofences registered under a tag and raises GeofenceTriggered when one is crossed.
    /// </summary>
    public interface IGeofenceProvider
    {
        event EventHandler<GeofenceEventArgs> GeofenceTriggered;

        TimeSpan UpdateInterval { get; set; }

        void AddGeofences(string tag, IGeofence[] geofences);

        void RemoveGeofences(string tag);
    }
}
