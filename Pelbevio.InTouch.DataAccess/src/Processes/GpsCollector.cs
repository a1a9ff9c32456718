/*
 * Records GPS positions into the local database, gated by configuration and driving state.
 * Configuration refreshes and driving-state changes both run DataRepositoryDataRefreshed, which
 * sets this collector's GPS update interval and recomputes the IsGpsCollectingActive flag. Each
 * PositionChanged event then calls SaveLocationAsync, which writes a row only when a configuration
 * is loaded, the vehicle session has a vehicle, and the flag is true. StartAsync subscribes both
 * handlers and Halt removes them, so positions are stored only between those calls.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    /// <summary>
    /// Stores GPS positions in the database while a vehicle session is active and collection is
    /// enabled.
    /// </summary>
    internal class GpsCollector : DataRefreshTask, IGpsCollector
    {
        /// <summary>
        /// Preferences key under which the time of the latest collected position is saved.
        /// </summary>
        private static readonly string lastCollectedTimeTag = "19FDB406-13297112-9421-48DC-88C5-36480D72EC71GpsCollectorLastCollectedTime";
        private static readonly ILog log = LogManager.GetLogger(typeof(GpsCollector));
        private readonly IDatabase database;
        private readonly IDrivingStatus drivingStatus;
        private readonly IGps gpsProvider;

        public GpsCollector(IGps gpsProvider, IDatabase database, IDataRepository dataRepository, IDrivingStatus drivingStatus) : base(dataRepository)
        {
            this.gpsProvider = gpsProvider;
            this.database = database;
            this.drivingStatus = drivingStatus;
        }

        /// <summary>
        /// Written only by DataRepositoryDataRefreshed and read by SaveLocationAsync, so positions
        /// are not stored until a refresh has set it to true.
        /// </summary>
        private bool IsGpsCollectingActive
        {
            get;
            set;
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();
            // Subscribed after base start so the configuration is loaded before positions arrive;
            // until the first refresh sets the flag, incoming positions are dropped.
            this.gpsProvider.PositionChanged += this.GpsLocationChanged;
            // Driving state changes reuse the refresh handler so collection is re-evaluated on
            // standby transitions.
            this.drivingStatus.DrivingStateChanged += this.DataRepositoryDataRefreshed;
        }

        public override void Halt()
        {
            base.Halt();
            this.gpsProvider.PositionChanged -= this.GpsLocationChanged;
            this.drivingStatus.DrivingStateChanged -= this.DataRepositoryDataRefreshed;
        }

        /// <summary>
        /// Example: a 30 s interval with standby deactivation on and state Standby gives false; the
        /// same settings in any state other than Standby or WaitingForDriving give true; a zero
        /// interval gives false in every state.
        /// </summary>
        protected override void DataRepositoryDataRefreshed(object? sender, EventArgs e)
        {
            var currentConfiguration = this.Configuration;
            bool isGpsCollectingActive = false;

            if (currentConfiguration != null)
            {
                var drivingState = this.drivingStatus.CurrentDrivingState;

                var automaticallyDeactiveGpsPositionInStandby = currentConfiguration.AutomaticallyDeactiveGpsPositionInStandby;
                var saveLocationMessagesTimeSpan = currentConfiguration.SaveLocationMessagesTimeSpan;
                // Sets this collector's requested GPS interval to the configured save interval.
                this.gpsProvider.SetUpdateInterval(saveLocationMessagesTimeSpan, nameof(GpsCollector));

                // Collecting is off when the interval is zero, or when standby deactivation is on
                // and the driver is in Standby or WaitingForDriving.
                isGpsCollectingActive = !(automaticallyDeactiveGpsPositionInStandby && (drivingState == DrivingState.Standby ||
                                                                                        drivingState == DrivingState.WaitingForDriving)) &&
                                        saveLocationMessagesTimeSpan != TimeSpan.Zero;
                if (!isGpsCollectingActive)
                {
                    log.Debug($"{nameof(DataRepositoryDataRefreshed)}: GPS collecting inactive " +
                              $"{nameof(currentConfiguration.SaveLocationMessagesTimeSpan)} {saveLocationMessagesTimeSpan} " +
                              $"{nameof(currentConfiguration.AutomaticallyDeactiveGpsPositionInStandby)} {automaticallyDeactiveGpsPositionInStandby} " +
                              $"{nameof(this.drivingStatus.CurrentDrivingState)} {drivingState}");
                }
            }

            // Stays false when no configuration is loaded.
            this.IsGpsCollectingActive = isGpsCollectingActive;
        }

        private async void GpsLocationChanged(object? sender, PositionChangedEventArgs e)
        {
            // Async void handler: an exception from the save is caught and logged here.
            try
            {
                // A null event argument passes a null position, which SaveLocationAsync logs and
                // ignores.
                await SaveLocationAsync(e?.Position!);
            }
            catch (Exception ex)
            {
                // The failure is logged at Debug level only and not rethrown, so later positions
                // are still handled.
                log.Debug($"{nameof(GpsLocationChanged)}: saving GPS position failed {ex}");
            }
        }

        private async Task SaveLocationAsync(IGpsPosition position)
        {
            if (position == null)
            {
                log.Debug("GPS position was null");
                return;
            }

            // Without a loaded configuration the position is skipped with no log entry.
            if (this.Configuration != null)
            {
                if (DataRepository?.VehicleSession?.Vehicle != null &&
                    this.IsGpsCollectingActive)
                {
                    // The last collection time is saved before the database write, even if the
                    // write later fails.
                    AppPreferences.Save(lastCollectedTimeTag, DateTime.Now);
                    // The row is built and added inside the database's RunAsync callback, so the
                    // whole create-and-add step runs through that call.
                    await this.database.RunAsync(
                        async () =>
                        {
                            log.Debug($"New gps position {position}");
                            var newGpsData = this.database.GpsDataSet.Create(null);
                            newGpsData.Latitude = (decimal)position.Latitude;
                            newGpsData.Longitude = (decimal)position.Longitude;
                            // The row takes the fix time reported by the position, while the
                            // preference above stores the local clock time, so the two values can
                            // differ.
                            newGpsData.Timestamp = position.Time;
                            await this.database.GpsDataSet.AddAsync(newGpsData);
                        });
                }
            }
        }
    }
}
