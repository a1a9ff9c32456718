/*
 * Listens to Android's GPS provider and turns its callbacks into calls on two abstract hooks:
 * OnUpdateGpsState for fix and hardware state, and OnUpdateGpsPosition when a new status or
 * location has been stored. StartGpsAcquring creates a HandlerThread whose looper receives the
 * location updates, and that thread registers the GPS status listener once its looper is ready.
 * StopGpsAcquiring removes both listeners, quits the thread and releases the wake lock. The latest
 * location, the time it was stored and the satellite status are kept in public properties for
 * subclasses to read, and each listener callback releases the partial wake lock if it is held.
 */
using Android.App;
using Android.Locations;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Reflection;

namespace Pelbevio.Mobile.Gps
{
    abstract class GpsCore : Java.Lang.Object, ILocationListener, GpsStatus.IListener
    {

        #region Fields

        /// <summary>
        /// The nested GpsThread also logs through this logger.
        /// </summary>
        protected readonly ILog log;

        private readonly LocationManager locationManager;

        /// <summary>
        /// Partial wake lock named by the constructor's tag; every callback, and StopGpsAcquiring,
        /// releases it if it is held.
        /// </summary>
        private readonly Android.OS.PowerManager.WakeLock wakeLock;

        #endregion Fields

        #region Private fields
        /// <summary>
        /// Only used to log an event when it differs from the previous one.
        /// </summary>
        private GpsEvent lastGpsEvent = GpsEvent.Stopped;

        /// <summary>
        /// Set from the thread once its looper exists; both fields are null while not acquiring.
        /// </summary>
        private Android.OS.Looper looper;
        private GpsThread thread;

        #endregion

        #region Construction

        /// <summary>
        /// Throws InvalidOperationException when the location service cannot be obtained.
        /// </summary>
        protected GpsCore(IMobileServiceProvider serviceProvider, string tag)
        {
            AlarmProvider = serviceProvider.GetService(typeof(IAlarmProvider)) as IAlarmProvider;

            wakeLock = ((Android.OS.PowerManager)Application.Context.GetSystemService(Application.PowerService)).NewWakeLock(Android.OS.WakeLockFlags.Partial, tag);

            locationManager = (LocationManager)Application.Context.GetSystemService(Application.LocationService);

            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            if (locationManager == null)
            {
                throw new InvalidOperationException("Location manager instance is not available.");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The GPS obtained status result
        /// </summary>
        public GpsStatus ProviderStatus { get; private set; }

        /// <summary>
        /// The GPS position
        /// </summary>
        public Android.Locations.Location ProviderLocation { get; private set; }

        /// <summary>
        /// AlarmProvider.ElapsedRealtime() value at which ProviderLocation was last stored,
        /// compared against a 30000 offset in OnLocationChanged.
        /// </summary>
        public long ProviderPostionTime { get; private set; }

        #endregion Properties

        protected abstract void OnUpdateGpsPosition();

        protected abstract void OnUpdateGpsState(GpsState state);

        protected IAlarmProvider AlarmProvider { get; }

        #region GPS provider interfaces/listeners

        /// <summary>
        /// Only OutOfService is forwarded, which ConvertToGpsState maps to InvalidHardwareError;
        /// Available and TemporarilyUnavailable are ignored here.
        /// </summary>
        void ILocationListener.OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras)
        {
          if(status == Availability.OutOfService)
          {
            OnUpdateGpsState(ConvertToGpsState(status));
          }
        }

        void ILocationListener.OnProviderDisabled(string provider)
        {
            OnUpdateGpsState(GpsState.InvalidHardwareError);
        }

        void ILocationListener.OnProviderEnabled(string provider)
        {
            OnUpdateGpsState(GpsState.NoFix);
        }

        void GpsStatus.IListener.OnGpsStatusChanged(GpsEvent e)
        {
            if (lastGpsEvent != e)
            {
                log.DebugFormat("OnGpsStatusChanged Status:{0}", e);
            }

            switch (e)
            {
                case GpsEvent.SatelliteStatus: // The status of the GPS satellites has changed.
                case GpsEvent.FirstFix:        // The GPS has received its first fix.
                    // Passing the previous status lets GetGpsStatus refill that object; errors are
                    // logged and swallowed, so the state update and wake lock release below still
                    // run.
                    try
                    {
                        if (ProviderStatus != null)
                        {
                            ProviderStatus = locationManager.GetGpsStatus(ProviderStatus);
                        }
                        else
                        {
                            ProviderStatus = locationManager.GetGpsStatus(null);
                        }
                        OnUpdateGpsPosition();
                    }
                    catch (Exception ex)
                    {
                        log.DebugFormat("OnGpsStatusChanged {0}", ex);
                    }
                    break;
            }

            lastGpsEvent = e;
            // Reports NoFix only when the engine starts or stops; fix state comes from location updates.
            if (e == GpsEvent.Started || e == GpsEvent.Stopped)
            {
                OnUpdateGpsState(GpsState.NoFix);
            }


            if (wakeLock.IsHeld)
            {
                log.Debug("OnGpsStatusChanged wake lock release");
                wakeLock.Release();
            }
        }

        void ILocationListener.OnLocationChanged(Android.Locations.Location location)
        {
            log.DebugFormat("OnLocationChanged (location:{0}, accuracy{1})", location.Time, location.Accuracy);

            // Stores the location when none is stored, when it differs, or when the stored one has
            // aged past 30000; e.g. stored at 100000, the same location at 130001 refreshes
            // because 130000 < 130001, but at 129000 it is skipped.
            if (ProviderLocation == null || !ProviderLocation.Equals(location) || ProviderPostionTime + 30000 < AlarmProvider.ElapsedRealtime())
            {
                ProviderLocation = location;
                ProviderPostionTime = AlarmProvider.ElapsedRealtime();

                // Fix is reported before the position, so subclasses see the state change first.
                OnUpdateGpsState(GpsState.Fix);
                OnUpdateGpsPosition();
            }

            if (wakeLock.IsHeld)
            {
                log.Debug("OnGpsLocationChanged wake lock release");
                wakeLock.Release();
            }
        }
        #endregion GPS provider interfaces/listeners

        protected override void Dispose(bool disposing)
        {
            // Stop errors are logged so base.Dispose always runs.
            try
            {
                log.Debug("Dispose wakeLock held=" + wakeLock.IsHeld);
                StopGpsAcquiring();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            base.Dispose(disposing);
        }

        protected void StartGpsAcquring(TimeSpan interval)
        {
            // The thread is created only once; repeated calls just re-register with the new
            // interval.
            if (thread == null)
            {
                thread = new GpsThread("InTouch.GpsCore", this);
                thread.Start();
                // Polls in 100 ms steps until the looper exists, because RequestLocationUpdates
                // below needs it.
                while (thread.Looper == null)
                {
                    Java.Lang.Thread.Sleep(100);
                }
                looper = thread.Looper;
            }

            log.Debug("StartGpsAcquring interval=" + interval);


            // Removing first makes a repeated call replace the earlier registration; minimum
            // distance 0 means updates come by time alone.
            locationManager.RemoveUpdates(this);
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, (int)interval.TotalMilliseconds, 0, this, looper);
        }

        protected void StopGpsAcquiring()
        {
            locationManager.RemoveGpsStatusListener(this);
            locationManager.RemoveUpdates(this);

            if (thread != null)
            {
                looper.Quit();
                thread.Quit();
                // Clearing these lets a later StartGpsAcquring build a fresh thread.
                looper = null;
                thread = null;
            }

            log.Debug("StopGpsAcquiring wakeLock held=" + wakeLock.IsHeld);
            if(wakeLock.IsHeld)
            {
                wakeLock.Release();
            }
        }

        private static GpsState ConvertToGpsState(Availability availability)
        {
            switch (availability)
            {
                case Availability.Available:
                    return GpsState.Fix;
                case Availability.OutOfService:
                    return GpsState.InvalidHardwareError;
                case Availability.TemporarilyUnavailable:
                    return GpsState.NoFix;
                default:
                    return GpsState.Unknown;
            }
        }

        class GpsThread : Android.OS.HandlerThread
        {
            private readonly GpsCore parent;

            public GpsThread(string name, GpsCore parent) : base(name)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Registers the GPS status listener from the worker thread after its looper is
            /// prepared.
            /// </summary>
            protected override void OnLooperPrepared()
            {
                base.OnLooperPrepared();
                parent.log.Debug("OnLooperPrepared");
                parent.locationManager.AddGpsStatusListener(parent);
            }
        }
    }
}
