// Stand-in for Android.Locations: the location manager with its providers. There is no receiver: a test or the
// start feeds fixes through Android's mock-location calls (SetTestProviderLocation, SetTestProviderEnabled), and
// each listener gets them on its looper as Android delivers them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public partial class Location : Java.Lang.Object
    {
        private float? accuracy, speed, bearing;
        private double? altitude;

        public Location(string provider) => Provider = provider;

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Time starts at the current UTC time in milliseconds here, whereas a new Android Location
        /// starts with a time of 0.
        /// </summary>
        public long Time { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public float Accuracy { get => accuracy ?? 0; set => accuracy = value; }
        public float Speed { get => speed ?? 0; set => speed = value; }
        public float Bearing { get => bearing ?? 0; set => bearing = value; }
        public double Altitude { get => altitude ?? 0; set => altitude = value; }
        public bool HasAccuracy => accuracy != null;
        public bool HasSpeed => speed != null;
        public bool HasBearing => bearing != null;
        public bool HasAltitude => altitude != null;

        public override string ToString() => $"Location[{Provider} {Latitude:F6},{Longitude:F6} acc={Accuracy}]";
    }

    /// <summary>The satellites a GPS status lists; the host's receiver reports none.</summary>
    public sealed class GpsSatellite : Java.Lang.Object
    {
        public bool UsedInFix() => false;
    }

    public sealed partial class GpsStatus : Java.Lang.Object
    {
        public Java.Lang.IIterable Satellites { get; } = new Java.Lang.JavaList(Array.Empty<GpsSatellite>());
    }

    /// <summary>The providers "gps" and "network", both enabled until switched off; listeners by provider.</summary>
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static LocationManager Instance { get; private set; } = new LocationManager();

        private readonly Dictionary<string, bool> enabled = new Dictionary<string, bool> { [GpsProvider] = true, [NetworkProvider] = true };
        private readonly Dictionary<string, Location> last = new Dictionary<string, Location>();
        private readonly List<(string Provider, ILocationListener Listener, Handler Handler)> listeners = new List<(string, ILocationListener, Handler)>();

        internal static void Reset() => Instance = new LocationManager();

        public bool IsProviderEnabled(string provider)
        {
            lock (listeners)
                return enabled.TryGetValue(provider, out var on) && on;
        }

        public Location GetLastKnownLocation(string provider)
        {
            lock (listeners)
                return last.TryGetValue(provider, out var location) ? location : null;
        }

        /// <summary>Adds the listener for the provider; fixes come on the looper (or the calling thread's).</summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener, Looper looper)
        {
            if (!enabled.ContainsKey(provider))
                throw new Java.Lang.IllegalArgumentException("provider doesn't exist: " + provider);
            // The minTimeMs and minDistanceM arguments are ignored in this stub, so each fix
            // reaches the listener, whereas Android uses them to space out updates.
            var handler = new Handler(looper ?? Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"));
            lock (listeners)
                listeners.Add((provider, listener, handler));
        }

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener) =>
            RequestLocationUpdates(provider, minTimeMs, minDistanceM, listener, null);

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.Listener == listener);
        }

        /// <summary>A mock fix of the provider, as a test app sets it: each of its listeners gets it.</summary>
        public void SetTestProviderLocation(string provider, Location location)
        {
            lock (listeners)
            {
                // A fix for a disabled or unknown provider is dropped here without an error,
                // whereas Android throws IllegalArgumentException when no test provider of that
                // name has been added.
                if (!IsProviderEnabled(provider))
                    return;
                last[provider] = location;
            }

            NotifyGpsStatus(provider);
            Notify(provider, l => l.OnLocationChanged(location));
        }

        /// <summary>Switches the provider on or off, as the user does in the settings.</summary>
        public void SetTestProviderEnabled(string provider, bool on)
        {
            lock (listeners)
            {
                if (IsProviderEnabled(provider) == on)
                    return;
                enabled[provider] = on;
            }

            Notify(provider, l => { if (on) l.OnProviderEnabled(provider); else l.OnProviderDisabled(provider); });
        }

        private void Notify(string provider, Action<ILocationListener> call)
        {
            List<(string Provider, ILocationListener Listener, Handler Handler)> targets;
            lock (listeners)
                targets = listeners.Where(l => l.Provider == provider).ToList();
            foreach (var target in targets)
                target.Handler.Post(() => call(target.Listener));
        }
    }
}

namespace Java.Lang
{
    public interface IIterable : IEnumerable
    {
    }

    internal sealed class JavaList : List<object>, IIterable
    {
        public JavaList(IEnumerable<object> items) : base(items) { }
    }

    public class SecurityException : RuntimeException { public SecurityException(string message) : base(message) { } }
}

namespace System.Linq
{
    public static class Extensions
    {
        public static IEnumerable ToEnumerable(this Java.Lang.IIterable source) => source;
    }
}
