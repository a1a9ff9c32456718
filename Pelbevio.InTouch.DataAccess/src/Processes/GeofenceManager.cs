/*
 * Turns the stations of active tours into circular geofences each time the data repository
 * refreshes: In fences for automatic arrival and Out fences for automatic departure. Each GPS
 * position change is checked against the current fences. A triggered fence moves the matching
 * station to Arriving or Departing and raises a notification. After each check the GPS update
 * interval is set from the distance to the nearest untriggered fence edge, kept between one and
 * sixty minutes. The fence array is shared by the refresh and position handlers under
 * geofenceLock; StartAsync subscribes to position changes and Halt unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class GeofenceManager : DataRefreshTask
    {
        private static readonly TimeSpan minInterval = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan maxInterval = TimeSpan.FromMinutes(60);
        private static readonly ILog log = LogManager.GetLogger(typeof(GeofenceManager));
        /// <summary>
        /// Degrees of latitude and longitude; FindStations treats two fences closer than this on
        /// both axes as the same place.
        /// </summary>
        private const double Tolerance = 0.00001; // ca 1m
        private const double SpeedTrigger = 2.78; // 10 km/h
        private const double MaxSpeed = 33.36; // 120 km/h
        private readonly IGps gpsProvider;
        private readonly ITourDataRepository tourRepository;
        private readonly IStationStatusHelper stationStatusHelper;
        private readonly INotificationManager notificationManager;
        private IGeofence[]? currentGeofences;
        private readonly object geofenceLock = new object();

        public GeofenceManager(IDataRepository dataRepository, IGps gpsProvider, ITourDataRepository tourRepository, IStationStatusHelper stationStatusHelper, INotificationManager notificationManager) : base(dataRepository)
        {
            this.gpsProvider = gpsProvider;
            this.tourRepository = tourRepository;
            this.stationStatusHelper = stationStatusHelper;
            this.notificationManager = notificationManager;
            // The interval starts at the one-minute minimum until the first check computes a
            // distance-based one.
            this.gpsProvider.SetUpdateInterval(minInterval, nameof(GeofenceManager));
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();
            this.gpsProvider.PositionChanged += this.GeofenceProvideLocationChanged;
        }

        public override void Halt()
        {
            base.Halt();
            this.gpsProvider.PositionChanged -= this.GeofenceProvideLocationChanged;
        }

        /// <summary>
        /// Rebuilds the fence list on every repository refresh; exceptions are caught here because
        /// nothing awaits an async void event handler.
        /// </summary>
        protected override async void DataRepositoryDataRefreshed(object? sender, EventArgs e)
        {
            try
            {
                await AddGeofencesAsync(GetActiveStations().ToArray());
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
        }

        /// <summary>
        /// Returns no fences when there are no active tours, no configuration, neither automatic
        /// arrival nor automatic departure enabled, or a non-positive radius. A station that passes
        /// both helper checks gets two fences at the same point, one In and one Out.
        /// </summary>
        private IEnumerable<IGeofence> GetActiveStations()
        {
            List<IGeofence> geofences = new List<IGeofence>();
            var currentTours = this.tourRepository.ActiveTours;

            if (currentTours == null)
            {
                return geofences;
            }

            var currentConfiguration = this.Configuration;

            // && binds tighter than ||, so this reads: configuration missing, or both automatic
            // flags off, or radius not positive.
            if (currentConfiguration == null ||
                !currentConfiguration.SetArrivalAutomatically && !currentConfiguration.SetDepartureAutomatically || currentConfiguration.RadiusAroundTheStation <= 0)
            {
                return geofences;
            }

            List<IStation> stations = new List<IStation>();

            foreach (var tour in currentTours)
            {
                stations.AddRange(tour.Stations);
            }

            var stationArray = stations.ToArray();

            if (currentConfiguration.SetArrivalAutomatically)
            {
                foreach (var station in stationArray.Where(s => this.stationStatusHelper.CanEnterGoefenceCheck(s)))
                {
                    // Stations without both coordinates cannot be fenced and are skipped.
                    if (station.Longitude == null || station.Latitude == null)
                    {
                        continue;
                    }

                    // The constructor takes longitude before latitude.
                    var geofence = new Geofence((double)station.Longitude.Value, (double)station.Latitude.Value, currentConfiguration.RadiusAroundTheStation, GeofenceType.In, station);
                    log.Debug(string.Format("GetActiveStations {0} {1}", station, geofence));
                    geofences.Add(geofence);
                }
            }

            if (currentConfiguration.SetDepartureAutomatically)
            {
                foreach (var station in stationArray.Where(s => this.stationStatusHelper.CanExitGoefenceCheck(s)))
                {
                    if (station.Longitude == null || station.Latitude == null)
                    {
                        continue;
                    }

                    var geofence = new Geofence((double)station.Longitude.Value, (double)station.Latitude.Value, currentConfiguration.RadiusAroundTheStation, GeofenceType.Out, station);
                    log.Debug(string.Format("GetActiveStations {0} {1}", station, geofence));
                    geofences.Add(geofence);
                }
            }

            return geofences;
        }

        private async void GeofenceProvideLocationChanged(object? sender, PositionChangedEventArgs e)
        {
            try
            {
                await CheckGeofenceAsync();
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
        }

        /// <summary>
        /// Stations are looked up again from a freshly built fence list instead of taking
        /// geofence.Station. Only stations still eligible by their current status are changed, and
        /// every station sharing the same point and type is handled.
        /// </summary>
        private async Task GeofenceProviderGeofenceTriggeredAsync(IGeofence geofence)
        {
            log.Debug(string.Format("GeofenceProviderGeofenceTriggered {0}", geofence));
            var currentConfiguration = this.Configuration;

            if (currentConfiguration == null)
            {
                return;
            }

            var stations = this.FindStations(geofence).ToList();

            if (!stations.Any())
            {
                log.Warn(string.Format("GeofenceProviderGeofenceTriggered {0} - no station found", geofence));
            }

            foreach (var station in stations)
            {
                // An In fence only advances an Empty station to Arriving. An Out fence only sets
                // Departing when the station is not already Departing and the configuration says
                // Departing is its next status. Any other combination is logged and left
                // unchanged.
                if (geofence.Type == GeofenceType.In &&
                    station.Status == StationStatus.Empty)
                {
                    await this.tourRepository.SetStationStatusAsync(station, StationStatus.Arriving, "Geofence in", false, false);
                    this.notificationManager.NotifyGeofence(GeofenceActionKind.Entering);
                }
                else if (geofence.Type == GeofenceType.Out &&
                         station.Status != StationStatus.Departing &&
                         currentConfiguration.GetNextStatus(station.Status, station.Type) == StationStatus.Departing)
                {
                    await this.tourRepository.SetStationStatusAsync(station, StationStatus.Departing, "Geofence out", false, false);
                    this.notificationManager.NotifyGeofence(GeofenceActionKind.Leaving);
                }
                else
                {
                    log.Warn(string.Format("GeofenceProviderGeofenceTriggered incorrect station state s:{0} g:{1}", station, geofence));
                }
            }
        }

        private IEnumerable<IStation> FindStations(IGeofence geofence)
        {
            // The cast holds because GetActiveStations only creates Geofence instances.
            return this.GetActiveStations().Cast<Geofence>().
                Where(stationGeofence => Math.Abs(stationGeofence.Latitude - geofence.Latitude) < Tolerance &&
                                         Math.Abs(stationGeofence.Longitude - geofence.Longitude) < Tolerance &&
                                         stationGeofence.Type == geofence.Type).
                Select(stationGeofence => stationGeofence.Station);
        }

        /// <summary>
        /// Replaces the whole fence set, so an empty array clears all fences. The check then runs
        /// right away against the last known position rather than waiting for the next position
        /// change.
        /// </summary>
        private Task AddGeofencesAsync(IGeofence[] geofences)
        {
            lock (this.geofenceLock)
            {
                if (geofences.Any())
                {
                    log.Debug(string.Format("AddGeofences cnt:{0}", geofences.Length));
                    foreach (var geofence in geofences.Where(g => g != null))
                    {
                        log.Debug(geofence);
                    }
                }

                this.currentGeofences = geofences;
            }

            return this.CheckGeofenceAsync();
        }

        /// <summary>
        /// Reads the current position once; without a position nothing is checked and the update
        /// interval stays as it was.
        /// </summary>
        private async Task CheckGeofenceAsync()
        {
            var gpsPosition = this.gpsProvider.Position;

            if (gpsPosition == null)
            {
                return;
            }

            var triggertGeofences = new List<IGeofence>();
            var distanceToTrigger = double.MaxValue;

            // Triggered fences are only collected under the lock; the status updates are awaited
            // after it is released, since await cannot run inside a lock.
            lock (this.geofenceLock)
            {
                if (this.currentGeofences == null || !this.currentGeofences.Any())
                {
                    // Returning here also leaves the GPS update interval unchanged.
                    return;
                }

                log.Debug(string.Format("CheckGeofence {0}", gpsPosition));

                foreach (var currentGeofence in this.currentGeofences)
                {
                    var distance = Calculation.Dist(currentGeofence, gpsPosition);
                    log.Debug(string.Format("CheckGeofence distance {0} {1} {2}", distance, gpsPosition, currentGeofence));

                    if (currentGeofence.Type == GeofenceType.In &&
                        distance < currentGeofence.Radius)
                    {
                        // Entering counts only when the speed is unknown or below SpeedTrigger, so
                        // passing a station quickly does not mark arrival. An In fence crossed too
                        // fast falls through and feeds the distance calculation below.
                        if (!gpsPosition.SpeedValid ||
                            gpsPosition.Speed < SpeedTrigger)
                        {
                            triggertGeofences.Add(currentGeofence);
                            continue;
                        }
                    }

                    // An Out fence triggers as soon as the position is outside its radius,
                    // whatever the speed.
                    if (currentGeofence.Type == GeofenceType.Out &&
                        distance > currentGeofence.Radius)
                    {
                        triggertGeofences.Add(currentGeofence);
                    }
                    else
                    {
                        // Every fence that is not triggered contributes its distance to its own
                        // edge, inside or outside; for example, distance 800 with radius 200 gives
                        // 600.
                        distanceToTrigger = Math.Min(distanceToTrigger, Math.Abs(distance - currentGeofence.Radius));
                    }
                }
            }

            // Seconds until something moving at MaxSpeed could reach the nearest edge, clamped to
            // 60..3600. For example, 5000 / 33.36 ≈ 150 s, while 1000 / 33.36 ≈ 30 s is raised to
            // 60 s. With no untriggered fence, distanceToTrigger stays MaxValue and gives 3600 s.
            this.gpsProvider.SetUpdateInterval(TimeSpan.FromSeconds(Math.Max(Math.Min(distanceToTrigger / MaxSpeed, maxInterval.TotalSeconds), minInterval.TotalSeconds)), nameof(GeofenceManager));

            // Processed one at a time; each status update is awaited before the next begins.
            foreach (var geofence in triggertGeofences)
            {
                await this.GeofenceProviderGeofenceTriggeredAsync(geofence);
            }
        }

        /// <summary>
        /// Immutable fence record tied to the station it was built for; ToString feeds the debug
        /// log lines.
        /// </summary>
        protected class Geofence : IGeofence
        {
            public Geofence(double longitude, double latitude, float radius, GeofenceType type, IStation station)
            {
                this.Longitude = longitude;
                this.Latitude = latitude;
                this.Radius = radius;
                this.Type = type;
                this.Station = station;
            }

            public IStation Station
            {
                get;
            }

            public double Longitude
            {
                get;
            }

            public double Latitude
            {
                get;
            }

            public float Radius
            {
                get;
            }

            public GeofenceType Type
            {
                get;
            }

            public override string ToString()
            {
                return string.Format("Geofence Long:{0} Lat:{1} Radius:{2} Type:{3}", this.Longitude, this.Latitude, this.Radius, this.Type);
            }
        }
    }
}
