// Stand-in for the GPS status part of Android.Locations that the M4A app's libraries call: while a mock fix comes
// in for the GPS provider, the GPS engine reports its satellites to the status listeners first (on the looper of
// the thread that added them); distances on the WGS84 sphere.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Locations
{
    public enum GpsEvent
    {
        Started = 1,
        Stopped = 2,
        FirstFix = 3,
        SatelliteStatus = 4,
    }

    public sealed partial class GpsStatus
    {
        public interface IListener
        {
            void OnGpsStatusChanged(GpsEvent e);
        }
    }

    public partial class Location
    {
        private const double EarthRadius = 6371008.8;

        /// <summary>The great-circle distance in metres (results[0]).</summary>
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(endLatitude - startLatitude) / 2), 2) +
                    Math.Cos(Rad(startLatitude)) * Math.Cos(Rad(endLatitude)) * Math.Pow(Math.Sin(Rad(endLongitude - startLongitude) / 2), 2);
            results[0] = (float)(2 * EarthRadius * Math.Asin(Math.Sqrt(a)));
        }
    }

    public partial class LocationManager
    {
        private readonly List<(GpsStatus.IListener Listener, Handler Handler)> statusListeners = new List<(GpsStatus.IListener, Handler)>();

        public bool AddGpsStatusListener(GpsStatus.IListener listener)
        {
            lock (statusListeners)
                statusListeners.Add((listener, new Handler(Looper.MyLooper() ?? Looper.MainLooper)));
            return true;
        }

        public void RemoveGpsStatusListener(GpsStatus.IListener listener)
        {
            lock (statusListeners)
                statusListeners.RemoveAll(l => l.Listener == listener);
        }

        public GpsStatus GetGpsStatus(GpsStatus status) => status ?? new GpsStatus();

        private void NotifyGpsStatus(string provider)
        {
            if (provider != GpsProvider)
                return;
            lock (statusListeners)
                statusListeners.ForEach(l => l.Handler.Post(() => l.Listener.OnGpsStatusChanged(GpsEvent.SatelliteStatus)));
        }
    }
}
