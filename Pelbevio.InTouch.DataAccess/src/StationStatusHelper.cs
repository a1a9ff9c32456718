using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess
{
    /// <summary> Defines the station status helper. </summary>
    internal class StationStatusHelper : IStationStatusHelper
    {
        /// <summary>
        /// Source of the client configuration, read fresh on each access.
        /// </summary>
        private readonly IDataRepository dataRepository;

        /// <summary> Initializes a new instance of the <see cref="StationStatusHelper" /> class. </summary>
        /// <param name="dataRepository"> The data repository. </param>
        public StationStatusHelper(IDataRepository dataRepository)
        {
            this.dataRepository = dataRepository;
        }

        /// <summary> Gets the client configuration. </summary>
        /// <value> The client configuration. </value>
        protected virtual IInTouchConfiguration ClientConfiguration => this.dataRepository.Configuration;

        /// <summary> Determines whether the station is finished. </summary>
        /// <param name="station"> The station. </param>
        /// <returns> <c> true </c> if the station is finished; otherwise, <c> false </c>. </returns>
        public bool IsFinished(IStation station)
        {
            // A station counts as finished when its status is Finished or when that status is the
            // last manual one for its type.
            return station.Status == StationStatus.Finished || this.IsLastManualStatus(station, station.Status);
        }

        /// <summary> Determines whether the station can be finished. </summary>
        /// <param name="station"> The station. </param>
        /// <returns> <c> true </c> if the station can be finished; otherwise, <c> false </c>. </returns>
        public bool CanFinish(IStation station)
        {
            // When no configuration is loaded, any station may be finished.
            return (this.ClientConfiguration?.IndividualStationsRequestTimes ?? true) || !IsIndividual(station);
        }

        /// <summary> Determines whether the station is completed. </summary>
        /// <param name="station"> The station. </param>
        /// <returns> <c> true </c> if the station is completed; otherwise, <c> false </c>. </returns>
        public bool IsCompleted(IStation station)
        {
            // A station with a reported problem counts as completed even if it is not finished.
            return this.IsFinished(station) || (station.ProblemReported ?? false);
        }

        /// <summary> Determines whether the station is visible. </summary>
        /// <param name="station"> The station. </param>
        /// <returns> <c> true </c> if the station is visible; otherwise, <c> false </c>. </returns>
        public bool IsVisible(IStation station)
        {
            return this.IsVisible(station, false);
        }

        /// <summary>
        /// Determines whether the station is visible..
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="hideFinishedStations">if set to <c>true</c> hide finished stations.</param>
        /// <returns>
        ///   <c> true </c> if the station is visible; otherwise, <c> false </c>.
        /// </returns>
        public bool IsVisible(IStation station, bool hideFinishedStations)
        {
            // Visibility of individual stations depends only on the IndividualStations setting,
            // never on their status.
            if (IsIndividual(station))
            {
                // Unlike CanFinish, this has no null check and throws when the configuration is
                // missing.
                return this.ClientConfiguration.IndividualStations;
            }

            return this.IsFinished(station) == false || (this.ClientConfiguration.ShowFinishedStation && !hideFinishedStations);
        }

        /// <summary>
        /// Determines whether the station status can be changed.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>
        ///   <c>true</c> if the station's status can be changed; otherwise, <c>false</c>.
        /// </returns>
        public bool CanChangeStatus(IStation station)
        {
            if (station == null || this.ClientConfiguration == null)
            {
                return false;
            }

            // Status changes happen only while the tour is Driving.
            if (station.Tour.Status != TourStatus.Driving)
            {
                return false;
            }

            if (!this.ClientConfiguration.CanChangeStatus(station.Type) ||
                station.PreventNewStatus == true)
            {
                return false;
            }

            // With all automatic arrival/departure off and a fixed tour order, the stations must
            // be worked in sequence: a station may change only when every earlier station in the
            // tour is completed.
            if (!this.ClientConfiguration.SetArrivalAutomatically
                && !this.ClientConfiguration.SetDepartureAutomatically
                && !this.ClientConfiguration.TourOrderCanChange)
            {
                var canChangeStatus = true;

                // Takes a snapshot of the tour's station list before checking each station in
                // order.
                foreach (var tourStation in station.Tour.Stations.ToList())
                {
                    if (tourStation == station || !canChangeStatus)
                    {
                        // Stops at the target station, or at the first earlier station that is not
                        // completed.
                        return canChangeStatus;
                    }

                    canChangeStatus &= this.IsCompleted(tourStation);
                }
            }

            return true;
        }

        public bool ScanningAllowed(IStation station)
        {
            if (station == null)
            {
                return false;
            }

            // Scanning needs an active SSCC configuration for the type, arrival at the station, no
            // scan block, a changeable status and a station that is not yet completed.
            if (this.ClientConfiguration.IsSsccConfigurationActive(station.Type) &&
                station.Status != StationStatus.NotarrivedYet &&
                station.PreventScan != true &&
                this.CanChangeStatus(station) &&
                !this.IsCompleted(station))
            {
                return true;
            }

            return false;
        }

        public bool CreationItemAllowed(IStation station)
        {
            // Creating items is limited to Yard stations that have been arrived at, are still
            // open, and whose configuration allows creation and defines at least one package or
            // article.
            if (station.Status != StationStatus.NotarrivedYet && this.CanChangeStatus(station) && !this.IsCompleted(station) && this.ClientConfiguration.CreatingPositionsAllowed && station.Type == StationType.Yard && (this.ClientConfiguration.Packages?.Any() == true || this.ClientConfiguration.Articles?.Any() == true))
            {
                return true;
            }

            return false;
        }

        public bool IsLastManualStatus(IStation station, StationStatus status)
        {
            // When request times are not required for them, individual stations count as being at
            // their last manual status whatever status is passed in.
            if (IsIndividual(station) && this.ClientConfiguration?.IndividualStationsRequestTimes != true)
            {
                return true;
            }

            return this.ClientConfiguration?.GetLastStatus(station.Type) == status;
        }

        public bool CanExitGoefenceCheck(IStation station)
        {
            // A station at (0, 0) is treated as having no position and gets no geofence checks. An
            // exit check needs an arrived station that is not yet finished.
            return !(station.Longitude == 0 && station.Latitude == 0) && this.CanChangeStatus(station) && station.Status != StationStatus.Finished && station.Status != StationStatus.NotarrivedYet;
        }

        public bool CanEnterGoefenceCheck(IStation station)
        {
            // An enter check applies only to stations not arrived at yet.
            return station.Status == StationStatus.NotarrivedYet && !(station.Longitude == 0 && station.Latitude == 0) && this.CanChangeStatus(station);
        }

        public bool AllStationsComplete(ITour tour)
        {
            // True for a tour with no stations.
            return tour.Stations.All(this.IsCompleted);
        }

        private static bool IsIndividual(IStation station)
        {
            // Every type other than Yard and None counts as individual.
            return station.Type != StationType.Yard && station.Type != StationType.None;
        }
    }
}
