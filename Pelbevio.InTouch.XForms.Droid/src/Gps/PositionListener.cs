/*
 * Start and Halt are each guarded by IsListening, so a repeated call does nothing and raises no
 * extra state. A granted request raises PositionUnavailable or Disabled at once, depending on
 * whether the provider is on. Each location callback raises PositionChanged, then a GpsInTime
 * state, so subscribers get the position before the state. Setting the interval or distance stores
 * the value and, while listening, removes and re-requests the updates.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Gps;

namespace Pelbevio.InTouch.XForms.Droid.Gps
{
    /// <summary>
    /// Listens to Android's GPS provider on the main looper: each fix is a position (valid when accurate to 100 m)
    /// and puts the state to GpsInTime; a provider switched off or a missing location permission is a state.
    /// </summary>
    internal sealed class PositionListener : Java.Lang.Object, IPositionListener, ILocationListener
    {
        private static readonly Mobile.Contracts.Logger.ILog log = LogManager.GetLogger(typeof(PositionListener));
        /// <summary>
        /// Taken from the application context when the object is constructed, not per call.
        /// </summary>
        private readonly LocationManager locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
        /// <summary>
        /// The interval starts at one minute. The distance is 0 until set, so updates are not held
        /// back by distance.
        /// </summary>
        private TimeSpan minimumInterval = TimeSpan.FromMinutes(1);
        private double minimumDistance;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;

        /// <summary>
        /// A new value takes effect at once while listening.
        /// </summary>
        public TimeSpan MinimumInterval
        {
            get => this.minimumInterval;
            set
            {
                this.minimumInterval = value;
                this.Renew();
            }
        }

        public double MinimumDistance
        {
            get => this.minimumDistance;
            set
            {
                this.minimumDistance = value;
                this.Renew();
            }
        }

        public bool IsEnabled
        {
            get
            {
                try
                {
                    // Reads false while not listening, even if the provider is enabled. Any
                    // exception from the platform is logged and also reads as false.
                    return this.IsListening && this.locationManager.IsProviderEnabled(LocationManager.GpsProvider);
                }
                catch (Exception e)
                {
                    log.Warn("GPS provider state unknown", e);
                    return false;
                }
            }
        }

        public bool IsListening { get; private set; }

        public void Start()
        {
            if (this.IsListening)
            {
                return;
            }

            try
            {
                // The request comes before IsListening is set. If it throws SecurityException,
                // IsListening stays false, so a later Start tries again. Other exceptions are not
                // caught here and leave the listener not listening.
                this.Request();
                this.IsListening = true;
                // No fix has arrived yet, so the best state is PositionUnavailable; a provider
                // that is switched off gives Disabled instead.
                this.OnGpsStateChanged(this.locationManager.IsProviderEnabled(LocationManager.GpsProvider) ? GpsState.PositionUnavailable : GpsState.Disabled);
            }
            catch (Java.Lang.SecurityException e)
            {
                log.Warn("No location permission", e);
                // No updates were registered, so nothing needs removing, and Halt will do nothing
                // because IsListening is false.
                this.OnGpsStateChanged(GpsState.PermissionNotGranted);
            }
        }

        public void Halt()
        {
            if (!this.IsListening)
            {
                return;
            }

            // Removes the request made with this object as listener, the same one passed to
            // RequestLocationUpdates.
            this.locationManager.RemoveUpdates(this);
            this.IsListening = false;
            this.OnGpsStateChanged(GpsState.MonitoringStopped);
        }

        void ILocationListener.OnLocationChanged(Location location)
        {
            // The second GpsPosition argument is passed as null.
            this.PositionChanged?.Invoke(this, new PositionChangedEventArgs(new GpsPosition(location, null)));
            this.OnGpsStateChanged(GpsState.GpsInTime);
        }

        void ILocationListener.OnProviderDisabled(string provider) => this.OnGpsStateChanged(GpsState.Disabled);

        void ILocationListener.OnProviderEnabled(string provider) => this.OnGpsStateChanged(GpsState.PositionUnavailable);

        void ILocationListener.OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            // Only a non-available status lowers the state. Available raises nothing, because the
            // next fix raises GpsInTime anyway.
            if (status != Availability.Available)
            {
                this.OnGpsStateChanged(GpsState.PositionUnavailable);
            }
        }

        /// <summary>
        /// The interval goes to the platform in milliseconds, e.g. one minute as 60000, and the
        /// distance as a float. Callbacks arrive on the main looper, whatever thread called Start.
        /// </summary>
        private void Request() =>
            this.locationManager.RequestLocationUpdates(LocationManager.GpsProvider, (long)this.minimumInterval.TotalMilliseconds, (float)this.minimumDistance, this, Looper.MainLooper);

        /// <summary>
        /// Replaces the request with the new interval and distance; the state stays as it is.
        /// </summary>
        private void Renew()
        {
            // While not listening, the new values are only stored, and the next Start's request
            // uses them.
            if (this.IsListening)
            {
                // Removing before requesting avoids a second registration of the same listener
                // with the old values.
                this.locationManager.RemoveUpdates(this);
                this.Request();
            }
        }

        /// <summary>
        /// Every state change goes through here with this object as sender; GpsProvider stores the
        /// state and passes it on.
        /// </summary>
        private void OnGpsStateChanged(GpsState state) => this.GpsStateChanged?.Invoke(this, new GpsStateChangedEventArgs(state));
    }
}
