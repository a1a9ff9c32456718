/*
 * Turns the stations of the active tour into geofences, and moves a station to its next status
 * when one of its geofences fires. On construction, and after each synchronization, the manager
 * hands the provider the current set of geofences under its own tag. When a geofence fires, it
 * rebuilds the same set to find the matching stations. Entry sets NotStarted stations to Arrived,
 * and exit sets Started stations to Finished. Both services come from the service provider and may
 * be absent. Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Business.M4A.Processes
{
    internal class GeofenceManager : IDisposable
    {
        #region PrivateClasses

        /// <summary>
        /// Immutable geofence that carries the station it was built from, so a fired geofence can
        /// be traced back to it. FindStations depends on GetActiveStations yielding only this type.
        /// </summary>
        protected class Geofence : IGeofence
        {
            public Geofence(double longitude, double latitude, float radius, GeofenceType type, IStation station)
            {
                Longitude = longitude;
                Latitude = latitude;
                Radius = radius;
                Type = type;
                Station = station;
            }

            public IStation Station { get; }
            public double Longitude { get; }
            public double Latitude { get; }
            public float Radius { get; }
            public GeofenceType Type { get; }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Tag under which this manager registers its geofences. Triggers carrying any other tag
        /// are logged and ignored.
        /// </summary>
        private const string GeofenceManagerTag = "GeofenceManager";

        private static readonly ILog log = LogManager.GetLogger(typeof(GeofenceManager));

        private IGeofenceProvider geofenceProvider;
        private IInternetCommunication internetCommunication;

        #endregion

        #region Constructors

        /// <summary>
        /// Handlers are attached first. The initial station check runs only when both services were
        /// found, because building geofences needs tour data and registering them needs the
        /// provider.
        /// </summary>
        public GeofenceManager(IMobileServiceProvider serviceProvider)
        {
            geofenceProvider = serviceProvider.GetService(typeof(IGeofenceProvider)) as IGeofenceProvider;
            if (geofenceProvider != null)
            {
                geofenceProvider.GeofenceTriggered += GeofenceProviderGeofenceTriggered;
            }

            internetCommunication = serviceProvider.GetService(typeof(IInternetCommunication)) as IInternetCommunication;
            if (internetCommunication != null)
            {
                internetCommunication.SynchronizationOccurred += InternetCommunicationSynchronizationOccurred;
            }

            if (geofenceProvider != null && internetCommunication != null)
            {
                InternetCommunicationSynchronizationOccurred(null, null);
            }
        }

        #endregion

        #region IDisposable impl

        /// <summary>
        /// Detaches both handlers and drops the references. Afterwards CheckStations does nothing,
        /// because geofenceProvider is null.
        /// </summary>
        void IDisposable.Dispose()
        {
            log.DebugFormat("GeofenceManager dispose");

            if (geofenceProvider != null)
            {
                geofenceProvider.GeofenceTriggered -= GeofenceProviderGeofenceTriggered;
                geofenceProvider = null;
            }

            if (internetCommunication != null)
            {
                internetCommunication.SynchronizationOccurred -= InternetCommunicationSynchronizationOccurred;
                internetCommunication = null;
            }

        }

        #endregion

        #region EventHandling

        private void InternetCommunicationSynchronizationOccurred(object sender, EventArgs e)
        {
            CheckStations();
        }

        #endregion

        #region Geofence handling

        private void CheckStations()
        {
            // With no provider, the null-conditional call skips evaluating its argument, so no
            // tour data is read. ToArray runs the lazy GetActiveStations once and fixes the set at
            // this moment.
            geofenceProvider?.AddGeofences(GeofenceManagerTag, GetActiveStations().ToArray());
        }

        /// <summary>
        /// Lazily yields ingoing geofences for NotStarted stations and outgoing ones for Started
        /// stations of the first Active tour. Nothing is yielded when there is no active tour, no
        /// configuration, or when the tour order can change.
        /// </summary>
        private IEnumerable<IGeofence> GetActiveStations()
        {
            var activeTour = internetCommunication.AccessTourData().FirstOrDefault(t => t.Status == TourStatus.Active);
            if (activeTour == null)
            {
                yield break;
            }

            var configuration = internetCommunication.AccessConfiguration();
            if (configuration != null && configuration.TourOrderCanChange == false)
            {
                // With neither automatic arrival nor departure, the result would be empty anyway.
                // This exit skips materialising the stations when the radius is positive.
                if (!configuration.SetArrivalAutomatically && 
                    !configuration.SetDepartureAutomatically && 
                    configuration.RadiusAroundTheStation > 0)
                {
                    yield break;
                }

                // Reuses the array when Stations already is one, so both passes enumerate the same
                // snapshot.
                var stations = activeTour.Stations as IStation[] ?? activeTour.Stations.ToArray();
                if (configuration.SetArrivalAutomatically)
                {

                    // A station needs both coordinates and must not lie at exactly 0,0. For
                    // example, (0, 12.5) passes, while (0, 0) is skipped.
                    foreach (var station in stations.Where(s =>
                        s.Longitude != null && s.Latitude != null &&
                        (s.Longitude != 0 || s.Latitude != 0) &&
                        s.Status == StationStatus.NotStarted))
                    {
                        // The configured radius applies to every station. Coordinates are cast to
                        // double from the station's values.
                        var geofence = new Geofence(
                            (double) station.Longitude.Value, (double) station.Latitude.Value,
                            configuration.RadiusAroundTheStation, GeofenceType.Ingoing,
                            station);
                        log.DebugFormat("GetActiveStations {0} ", station);
                        geofence.ToLog(log);
                        yield return geofence;
                    }

                }

                // Departure geofences cover stations that are already Started. A station has one
                // status at a time, so it gets at most one of the two kinds of geofence.
                if (configuration.SetDepartureAutomatically)
                {
                    foreach (var station in stations.Where(s =>
                        s.Longitude != null && s.Latitude != null &&
                        (s.Longitude != 0 || s.Latitude != 0) &&
                        s.Status == StationStatus.Started))
                    {
                        var geofence = new Geofence((double) station.Longitude.Value, (double) station.Latitude.Value,
                            configuration.RadiusAroundTheStation, GeofenceType.Outgoing,
                            station);
                        log.DebugFormat("GetActiveStations {0} ", station);
                        geofence.ToLog(log);
                        yield return geofence;
                    }
                }
            }
        }

        /// <summary>
        /// Only geofences carrying this manager's tag are acted on. Any other tag only produces a
        /// warning.
        /// </summary>
        private void GeofenceProviderGeofenceTriggered(object sender, GeofenceEventArgs geofenceEventArgs)
        {
            if (geofenceEventArgs.Tag == GeofenceManagerTag)
            {
                log.DebugFormat("GeofenceProviderGeofenceTriggered {0}", geofenceEventArgs.Geofence);
                geofenceEventArgs.Geofence.ToLog(log);

                // Stations are found by rebuilding the current geofences rather than from the
                // fired object. A station whose status no longer passes the filters in
                // GetActiveStations is not matched, and a warning is logged.
                var stations = FindStations(geofenceEventArgs.Geofence).ToList();
                if (!stations.Any())
                {
                    log.WarnFormat("GeofenceProviderGeofenceTriggered {0} - no station found", 
                        geofenceEventArgs.Geofence);
                }

                // Every matching station is advanced. For example, two NotStarted stations at the
                // same coordinates both become Arrived from one ingoing trigger.
                foreach (var station in stations)
                {
                    if (geofenceEventArgs.Geofence.Type == GeofenceType.Ingoing && station.Status == StationStatus.NotStarted)
                    {
                        internetCommunication.SetStationStatus(station, StationStatus.Arrived, "Geofence in");

                    }
                    else if (geofenceEventArgs.Geofence.Type == GeofenceType.Outgoing && station.Status == StationStatus.Started)
                    {
                        internetCommunication.SetStationStatus(station, StationStatus.Finished, "Geofence out");
                    }
                    else
                    {
                        log.WarnFormat("GeofenceProviderGeofenceTriggered incorrect station state s:{0} g:{1}",
                            station, geofenceEventArgs.Geofence);
                    }
                }
            }
            else
            {
                log.WarnFormat("GeofenceProviderGeofenceTriggered unknown tag {0} expected {1}",
                    geofenceEventArgs.Tag, GeofenceManagerTag);
            }

        }

        /// <summary>
        /// Matches on exactly equal latitude, longitude and type, so the provider must report the
        /// same coordinate values it was given. The cast holds because GetActiveStations yields
        /// only Geofence objects.
        /// </summary>
        private IEnumerable<IStation> FindStations(IGeofence geofence)
        {
            return GetActiveStations().Cast<Geofence>().Where(stationGeofence => stationGeofence.Latitude == geofence.Latitude &&
                        stationGeofence.Longitude == geofence.Longitude &&
                        stationGeofence.Type == geofence.Type).Select(stationGeofence => stationGeofence.Station);
        }

        #endregion
    }
}
