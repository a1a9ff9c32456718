/*
 * Wraps the shared Plugin.Geolocator instance and forwards its callbacks to two abstract hooks
 * that a subclass such as Gps implements. The constructor subscribes to the position and error
 * events, StartGpsAcquring and StopGpsAcquiring start and stop listening, and Dispose unsubscribes
 * and stops. Each position change records the fix and its timestamp, then calls OnUpdateGpsState
 * with Acquired before OnUpdateGpsPosition, so a subclass sees the new state before the new
 * position.
 */
using System;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Common.Gps
{
    /// <summary>
    /// Gps core class which provides low level functionality.
    /// </summary>
    internal abstract class GpsCore : IDisposable
    {
        protected readonly ILog log;

        private readonly IGeolocator geolocator;

        /// <summary>
        /// Subscribes to the shared CrossGeolocator.Current instance; Dispose stops listening and
        /// unsubscribes these handlers.
        /// </summary>
        protected GpsCore(ILoggerProvider loggerProvider)
        {
            this.log = loggerProvider.GetLogger(GetType());
            this.geolocator = CrossGeolocator.Current;
            // Keeps updates flowing while the app is in the background and stops the platform from
            // pausing them.
            this.geolocator.AllowsBackgroundUpdates = true;
            this.geolocator.PausesLocationUpdatesAutomatically = false;
            this.geolocator.PositionChanged += this.GeolocatorPositionChanged;
            this.geolocator.PositionError += this.GeolocatorPositionError;
        }

        public GpsState ProviderStatus { get; private set; }

        public Position ProviderLocation { get; private set; }

        public DateTimeOffset ProviderPostionTime { get; private set; }

        #region Implementation of IDisposable

        public virtual void Dispose()
        {
            try
            {
                this.log.Debug("Dispose");
                this.geolocator.PositionChanged -= this.GeolocatorPositionChanged;
                this.geolocator.PositionError -= this.GeolocatorPositionError;
                this.StopGpsAcquiring();
            }
            catch (Exception e)
            {
                this.log.Error(e);
            }
        }

        #endregion

        protected void StartGpsAcquring(TimeSpan interval)
        {
            // A disabled service is reported, but listening is still attempted.
            if (!this.geolocator.IsGeolocationEnabled)
            {
                this.OnUpdateGpsState(GpsState.Disabled);
            }

            if (!this.geolocator.IsListening)
            {
                // The arguments are the interval in milliseconds as the minimum time, a minimum
                // distance of 100.0 and no heading. A fault is only logged by the continuation and
                // never reaches the caller.
                this.geolocator.StartListeningAsync((int)interval.TotalMilliseconds, 100.0d, false).ContinueWith(task => this.log.DebugFormat("StartGpsAcquring {0} {1}", task.IsFaulted, !task.IsFaulted ? task.Result.ToString() : task.Exception.ToString()));
            }
        }

        protected void StopGpsAcquiring()
        {
            // As with starting, any failure to stop is only logged by the continuation.
            this.geolocator.StopListeningAsync().ContinueWith(task => this.log.DebugFormat("StopGpsAcquiring {0} {1}", task.IsFaulted, !task.IsFaulted ? task.Result.ToString() : task.Exception.ToString()));
        }

        protected abstract void OnUpdateGpsPosition();

        protected abstract void OnUpdateGpsState(GpsState state);

        private void GeolocatorPositionChanged(object sender, PositionEventArgs e)
        {
            this.log.DebugFormat("GeolocatorPositionChanged (location:{0}, accuracy{1})", e.Position, e.Position.Accuracy);
            // The subclass reads these properties inside its hooks, so they are set before the
            // hooks run.
            this.ProviderPostionTime = e.Position.Timestamp;
            this.ProviderLocation = e.Position;
            this.OnUpdateGpsState(GpsState.Acquired);
            this.OnUpdateGpsPosition();
        }

        private void GeolocatorPositionError(object sender, PositionErrorEventArgs e)
        {
            // A disabled service takes precedence over whatever error kind was reported.
            if (!this.geolocator.IsGeolocationEnabled)
            {
                this.OnUpdateGpsState(GpsState.Disabled);
                return;
            }

            // Only these two errors change the state; any other error is ignored.
            switch (e.Error)
            {
                case GeolocationError.PositionUnavailable:
                    this.OnUpdateGpsState(GpsState.Unavailable);
                    break;

                case GeolocationError.Unauthorized:
                    this.OnUpdateGpsState(GpsState.NotAutorized);
                    break;
            }
        }
    }
}
