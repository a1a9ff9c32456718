/*
 * Turns raw geolocator callbacks from GpsCore into throttled location and state events for IGps
 * consumers. The base class calls OnUpdateGpsState and OnUpdateGpsPosition. OnUpdateGpsPosition
 * wraps each fresh fix in GpsPosition and passes accurate ones to OnGpsLocationChanged, which
 * raises LocationChanged at most once per update interval. The last report time and the interval
 * are kept in the settings store: the constructor reads them, Dispose writes the report time while
 * open, and Close deletes both. Open must be called before any LocationChanged can be raised,
 * because the throttle also checks Opened.
 */
using System;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Common.Gps
{
    /// <summary>
    /// Gps class.
    /// </summary>
    internal class Gps : GpsCore, IGps
    {
        #region Const and Static Readonly Fields

        /// <summary>
        /// Settings keys that the constructor reads, Dispose and the interval setter write, and
        /// Close deletes.
        /// </summary>
        private const string LastReportTime = "LastGpsReportTime_2";
        private const string GpsIntervalTag = "GpsIntervalTag_2";

        /// <summary>
        /// How long the last provider fix must be in the past before a Failed state is accepted by
        /// OnUpdateGpsState.
        /// </summary>
        private static readonly TimeSpan maxLockTime = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Fixes whose timestamp is 30 seconds or more behind the current clock are ignored by
        /// OnUpdateGpsPosition.
        /// </summary>
        private static readonly TimeSpan maxDelay = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Floor applied to the interval loaded from the store, and the default when nothing is
        /// stored.
        /// </summary>
        private static readonly TimeSpan minUpdateInterval = TimeSpan.FromSeconds(60);
        
        #endregion

        #region Fields
        private readonly IApplicationSettingsStore attributeStore;

        private readonly object locker = new object();

        /// <summary>
        /// The last fix wrapped by OnUpdateGpsPosition. It is kept even when its coordinates fail
        /// the accuracy check, so Location can expose a fix that was never reported.
        /// </summary>
        private IGpsPosition gpsPosition;
        
        private GpsState gpsState = GpsState.Acquired;

        /// <summary>
        /// Time the last LocationChanged was raised; the throttle in OnGpsLocationChanged measures
        /// the interval from it.
        /// </summary>
        private DateTimeOffset lastReportTime;
        
        private TimeSpan updateInterval = minUpdateInterval; 

        #endregion
        
        #region Constructors and Destructors

        public Gps(ILoggerProvider loggerProvider, IApplicationSettingsStore attributeStore)
            : base(loggerProvider)
        {
            this.attributeStore = attributeStore;
            if (this.attributeStore != null)
            {
                try
                {
                    // A missing or unparsable stored value throws and falls back to MinValue, so
                    // the first accurate fix after opening is reported at once.
                    this.lastReportTime = DateTimeOffset.Parse(attributeStore.GetString(LastReportTime, null));
                }
                catch
                {
                    this.lastReportTime = DateTimeOffset.MinValue;
                }

                // If the interval found is smaller than limit discard and use the min interval.
                this.updateInterval = TimeSpan.FromMilliseconds(attributeStore.GetDouble(GpsIntervalTag, minUpdateInterval.TotalMilliseconds));
                // For example, a stored 30000 ms is raised to 60000 ms.
                if (this.updateInterval < minUpdateInterval)
                {
                    this.updateInterval = minUpdateInterval;
                }
            }
        }

        #endregion


        #region Public Events
        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        
        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged; 
        #endregion

        
        #region Public Properties
        public bool Opened { get; private set; }

        public IGpsPosition Location
        {
            get
            {
                return this.gpsPosition;
            }
        }

        public GpsState GpsState
        {
            get
            {
                return this.gpsState;
            }

            private set
            {
                // The event is raised inside the lock, so handlers run while the lock is held, and
                // only when the state actually changes.
                lock (this.locker)
                {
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

                    // update attribute store
                    if (this.Opened)
                    {
                        // Only an opened instance persists the new interval and passes it to
                        // StartGpsAcquring, which starts listening only if the geolocator is not
                        // already listening.
                        this.attributeStore.PutInt(GpsIntervalTag, (int)value.TotalMilliseconds, false);
                        this.StartGpsAcquring(this.updateInterval);
                    }
                }
            }
        } 
        #endregion


        #region Public Methods
        public void Open()
        {
            this.Opened = true;
            this.log.Debug("Open wakeLock acquired MaxLockTime=" + maxLockTime);
            this.StartGpsAcquring(this.updateInterval);
        }

        public void Close()
        {
            this.Opened = false;

            // Removing both stored values means the next instance starts with no report time and
            // the default interval.
            this.attributeStore.DeleteAttribute(LastReportTime);
            this.attributeStore.DeleteAttribute(GpsIntervalTag);

            this.StopGpsAcquiring();
        }

        public override void Dispose()
        {
            if (this.Opened)
            {
                // The report time is saved only while open, so a later instance can continue the
                // same throttle window.
                this.attributeStore.PutString(LastReportTime, this.lastReportTime.ToString(), false);
            }

            // Subscribers are dropped before base.Dispose stops listening, so late callbacks raise
            // nothing.
            this.GpsStateChanged = null;
            this.LocationChanged = null;

            base.Dispose();
        }
        #endregion


        #region Methods
        protected override void OnUpdateGpsState(GpsState state)
        {
            if (state == GpsState.Failed)
            {
                // Failed is ignored while the state is Disabled or while the last provider fix is
                // less than five minutes old; for example, after a fix at 10:00, Failed is
                // accepted only after 10:05.
                if (this.GpsState != GpsState.Disabled && this.ProviderPostionTime + maxLockTime < DateTimeOffset.Now)
                {
                    this.GpsState = GpsState.Failed;
                }
            }
            else
            {
                this.GpsState = state;
            }
        }

        protected override void OnUpdateGpsPosition()
        {
            var t = this.ProviderPostionTime;
            var state = this.ProviderStatus;
            var position = this.ProviderLocation;
            // For example, a fix stamped 10:00:00 is used at 10:00:29 but dropped at 10:00:30,
            // because 10:00:30 is not later than now.
            if (position != null && t + maxDelay > DateTimeOffset.Now)
            {
                this.gpsPosition = new GpsPosition(position);

                // Check if the latitude and longitude are valid, if they are not shown, the GPS signal is lost
                if (this.gpsPosition.LatitudeValid && this.gpsPosition.LongitudeValid)
                {
                    this.OnGpsLocationChanged(new LocationChangedEventArgs(this.gpsPosition));
                }
                else
                {                    
                    this.log.DebugFormat("OnUpdateGpsPosition {0} {1} {2} {3}", this.gpsPosition.Latitude, this.gpsPosition.Longitude, position, state);
                }
            }
        }

        /// <summary>
        /// Raises the gps status changed event.
        /// </summary>
        /// <param name="e">The event parameters.</param>
        private void OnGpsStateChanged(GpsStateChangedEventArgs e)
        {
            this.log.DebugFormat("Status changed (Status:{0})", e.GpsState.ToString());

            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.GpsStateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the gps location changed event.
        /// </summary>
        /// <remarks>
        /// remark the event is only raised period defined in updateInterval setting.
        /// </remarks>
        /// <param name="e">The event parameters.</param>
        private void OnGpsLocationChanged(LocationChangedEventArgs e)
        {
            var elapsedRealtime = DateTimeOffset.Now;

            // Only raise when the interval period is finished
            if (this.Opened && this.lastReportTime + this.updateInterval < elapsedRealtime)
            {
                this.log.DebugFormat("Location changed (Longitude:{0}, Latitude:{1} sat: {2} time {3} elapsedRealtime {4})", e.Position.Longitude, e.Position.Latitude, e.Position.SatellitesInViewCount, e.Position.Time, elapsedRealtime);

                var handler = this.LocationChanged;
                if (handler != null)
                {
                    handler(this, e);
                }

                // The stored time is the one taken before the handlers ran, so slow handlers do
                // not push the next window back.
                this.lastReportTime = elapsedRealtime;
            }
        }
        #endregion
    }
}
