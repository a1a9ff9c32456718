/*
 * Turns position updates from the base class into LocationChanged events, posted at most once per
 * UpdateInterval while opened. It also tracks a GpsState that falls back to searching only after
 * five minutes without a position. The next report time and the interval are persisted in the
 * settings store, read back in the constructor and cleared by Close, so a restart while open
 * resumes with the saved interval. A wake timer from the alarm provider checks for a stale
 * position even when no updates arrive. Reports flow only after Open, and all events go through
 * the SynchronizationContext that callers assign.
 */
using System;
using System.Threading;
using Android.Locations;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using IAlarmProvider = Pelbevio.Mobile.Contracts.IAlarmProvider;

namespace Pelbevio.Mobile.Gps
{
    /// <summary>
    /// The gps.
    /// </summary>
    internal class Gps : GpsCore, IGps
    {
        /// <summary>
        /// Five minutes in milliseconds, compared on the same scale as ElapsedRealtime. A position
        /// older than this counts as lost.
        /// </summary>
        private const long MaxLockTime = 5 * 60 * 1000; //5 min lock timeot 
        /// <summary>
        /// Settings key for the persisted next report time; GpsIntervalTag below holds the interval
        /// in milliseconds.
        /// </summary>
        private const string LastReportTime = "LastGpsReportTime_2";
        private const string GpsTimerTag = "GpsTimerTag";
        private const string GpsIntervalTag = "GpsIntervalTag_2";
        private static readonly TimeSpan minUpdateInterval = TimeSpan.FromMinutes(1.0);
        /// <summary>
        /// Serialises changes to gpsState and the change event each change raises.
        /// </summary>
        private readonly object locker = new object();
        private readonly IApplicationSettingsStore attributeStore;
        private GpsState gpsState = GpsState.Unknown;
        private IGpsPosition gpsPosition;
        /// <summary>
        /// Earliest wall-clock time at which the next LocationChanged may be posted.
        /// </summary>
        private DateTimeOffset nextReportTime;
        private TimeSpan updateInterval = minUpdateInterval;

        public Gps(IMobileServiceProvider serviceProvider)
            : base(serviceProvider, GpsTimerTag)
        {
            this.attributeStore = serviceProvider.GetService(typeof(IApplicationSettingsStore)) as IApplicationSettingsStore;

            if (this.attributeStore != null)
            {
                // A missing or unreadable value gives MinValue, so the first valid fix is reported
                // at once.
                if (!DateTimeOffset.TryParse(this.attributeStore.GetString(LastReportTime), out this.nextReportTime))
                {
                    this.nextReportTime = DateTimeOffset.MinValue;
                }

                this.updateInterval = TimeSpan.FromMilliseconds(this.attributeStore.GetDouble(GpsIntervalTag, minUpdateInterval.TotalMilliseconds));

                // The stored interval is not allowed below one minute.
                if (this.updateInterval < minUpdateInterval)
                {
                    this.updateInterval = minUpdateInterval;
                }
            }

            if (this.AlarmProvider != null)
            {
                this.AlarmProvider.CreateTimer(this.WakeTimerCallback, GpsTimerTag);
                // A stored report time in the future is pulled back to now, so after a restart the
                // next fix is reported without waiting out the old interval.
                if (this.nextReportTime > DateTimeOffset.Now)
                {
                    this.nextReportTime = DateTimeOffset.Now;
                }
            }
        }

        public event EventHandler<LocationChangedEventArgs> LocationChanged;

        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;

        public bool Opened { get; private set; }

        public SynchronizationContext SynchronizationContext { get; set; }

        public IGpsPosition Location => this.gpsPosition;

        /// <summary>
        /// Requests the status of the gps
        /// </summary>
        public GpsState GpsState
        {
            get
            {
                return this.gpsState;
            }

            private set
            {
                lock (this.locker)
                {
                    // Compared and set under the lock, so concurrent callers raise one change
                    // event per actual transition.
                    if (this.gpsState != value)
                    {
                        this.gpsState = value;
                        this.OnGpsStateChanged(new GpsStateChangedEventArgs(this.gpsState));
                    }
                }
            }
        }

        public TimeSpan UpdateInterval
        {
            get
            {
                return this.updateInterval;
            }

            set
            {
                if (this.updateInterval != value)
                {
                    this.updateInterval = value;
                    // Only while opened is the new interval persisted and applied; otherwise it is
                    // just held until Open. The timer's first run is aimed at the pending report
                    // time and then repeats every interval.
                    if (this.Opened)
                    {
                        this.attributeStore.PutInt(GpsIntervalTag, (int)value.TotalMilliseconds, false);
                        this.StartGpsAcquring(this.updateInterval);
                        this.AlarmProvider.StartTimer(GpsTimerTag, this.nextReportTime - DateTimeOffset.Now, this.updateInterval);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the gps
        /// </summary>
        public void Open()
        {
            this.Opened = true;
            log.Debug("Open wakeLock acquired MaxLockTime=" + MaxLockTime);
            // Starts acquisition with the current interval and arms the wake timer for the pending
            // report time.
            this.StartGpsAcquring(this.updateInterval);
            this.AlarmProvider.StartTimer(GpsTimerTag, this.nextReportTime - DateTimeOffset.Now, this.UpdateInterval);
        }

        /// <summary>
        /// Close the gps
        /// </summary>
        public void Close()
        {
            this.Opened = false;
            this.AlarmProvider.RelaseTimer(GpsTimerTag);
            // Deleting the persisted values makes the next instance start with defaults: report at
            // once, one-minute interval.
            this.attributeStore.DeleteAttribute(LastReportTime);
            this.attributeStore.DeleteAttribute(GpsIntervalTag);
            this.StopGpsAcquiring();
        }

        protected override void Dispose(bool disposing)
        {
            if (this.Opened)
            {
                // Saved only while opened, so a closed instance leaves no report time behind.
                // ToString here and TryParse in the constructor both use the current culture.
                this.attributeStore.PutString(LastReportTime, this.nextReportTime.ToString(), false);
            }

            this.GpsStateChanged = null;
            this.LocationChanged = null;

            base.Dispose(disposing);
        }

        protected override void OnUpdateGpsState(GpsState state)
        {
            if (state == GpsState.SearchingForLocation)
            {
                // A provider report of searching is applied only if the state is not already
                // SearchingForGpsFix and the last position is older than MaxLockTime. For example,
                // a two-minute gap keeps the current state. Every other state is applied as
                // reported.
                if (this.GpsState != GpsState.SearchingForGpsFix && this.ProviderPostionTime + MaxLockTime < this.AlarmProvider.ElapsedRealtime())
                {
                    this.GpsState = GpsState.SearchingForLocation;
                }
            }
            else
            {
                this.GpsState = state;
            }
        }

        protected override void OnUpdateGpsPosition()
        {
            var postionTime = this.ProviderPostionTime;
            var gpsStatus = this.ProviderStatus;
            var lastKnownLocation = this.ProviderLocation;
            var elapsedRealtime = this.AlarmProvider.ElapsedRealtime();
            // Only positions at most 30000 ElapsedRealtime units old, with both location and
            // status present, are used. For example, position time 100000 passes at 125000 but not
            // at 131000.
            if (lastKnownLocation != null && gpsStatus != null && postionTime + 30000 > elapsedRealtime)
            {
                this.gpsPosition = new GpsPosition(lastKnownLocation, gpsStatus);
                if (this.gpsPosition.LatitudeValid && this.gpsPosition.LongitudeValid)
                {
                    this.OnGpsLocationChanged(new LocationChangedEventArgs(this.gpsPosition));
                }
                else
                {
                    log.DebugFormat("OnUpdateGpsPosition {0} {1} {2} {3}", gpsPosition.Latitude, gpsPosition.Longitude, lastKnownLocation, gpsStatus);
                }
            }
        }

        /// <summary>
        /// The on gps state changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnGpsStateChanged(GpsStateChangedEventArgs e)
        {
            log.DebugFormat("Status changed (Status:{0})", e.GpsState.ToString());
            this.SynchronizationContext.PostEvent(this.GpsStateChanged, this, e);
        }

        /// <summary>
        /// The on gps location changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnGpsLocationChanged(LocationChangedEventArgs e)
        {
            var now = this.AlarmProvider.ElapsedRealtime();
            // Fixes arriving before nextReportTime are dropped. For example, with a one-minute
            // interval, a fix reported at t blocks others until t plus one minute. Each report
            // also restarts the wake timer with the full interval.
            if (this.Opened && this.nextReportTime < DateTimeOffset.Now)
            {
                log.DebugFormat("Location changed (Longitude:{0}, Latitude:{1} sat: {2} time {3} elapsedRealtime {4})", e.Position.Longitude, e.Position.Latitude, e.Position.SatellitesInViewCount, e.Position.Time, now);
                this.SynchronizationContext.PostEvent(this.LocationChanged, this, e);
                this.nextReportTime = DateTimeOffset.Now + this.UpdateInterval;
                this.AlarmProvider.StartTimer(GpsTimerTag, this.UpdateInterval, this.UpdateInterval);
            }
        }

        private void WakeTimerCallback(CancellationToken cancellation)
        {
            // Runs on the wake timer and does nothing while closed. It covers the case where no
            // position updates arrive at all, switching to SearchingForLocation once the last
            // position is older than MaxLockTime and no search state is already set.
            if (!this.Opened)
            {
                return;
            }

            if (this.GpsState != GpsState.SearchingForGpsFix && this.GpsState != GpsState.SearchingForLocation && this.ProviderPostionTime + MaxLockTime < this.AlarmProvider.ElapsedRealtime())
            {
                this.GpsState = GpsState.SearchingForLocation;
            }
        }
    }
}
