using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// Keeps two orders per station as int keys "{stationId}{tag}": the dispatcher order seen at
    /// save time and the driver's own order.
    /// </summary>
    internal class TourStorage: InTouchStorage, ITourStorage
    {
        /// <summary>
        /// The suffix marks keys holding the dispatcher order, used only to detect that the tour's
        /// stations changed.
        /// </summary>
        private const string CarloOrderTag = "_CarloOrderTag";
        /// <summary>
        /// The suffix marks keys holding the driver's chosen position of each station.
        /// </summary>
        private const string UserOrderTag = "_UserOrderTag";

        public TourStorage(string path, string personalFolder, IPersistentDictionary<IFileEx, System.Guid> fileSet) : base(path, personalFolder, fileSet)
        {
        }

        /// <summary>
        /// Verifies if the current count of the stored ordering matches the number of stations.
        /// </summary>
        /// <param name="tour">to check</param>
        public bool IsStoredTourOrderStillValid(ITour tour)
        {
            // Materialized once because the stations are enumerated twice below.
            var stations = tour.Stations.ToList();

            // The tags for stored orders
            var carloOrders = this.Keys.Where(k => k.EndsWith(TourStorage.CarloOrderTag)).ToList();
            var userOrders = this.Keys.Where(k => k.EndsWith(TourStorage.UserOrderTag)).ToList();
            // With nothing stored there is nothing to clean up, so return without removing keys.
            if (!carloOrders.Any() && !userOrders.Any())
            {
                // No stored sorting order -> alway take core sorting!
                return false;
            }

            // Counts are taken over all stored keys, not only this tour's, so leftover keys from
            // another tour make the counts differ and clear everything.
            if (stations.Count == carloOrders.Count && stations.Count == userOrders.Count)
            {
                // Every station needs a user position; a missing key yields -1 and fails here.
                var orderAndIdArray = stations.Select(this.GetStationOrder).All(order => order >= 0);
                if (orderAndIdArray)
                {
                    // The stored dispatcher order must match the current station order exactly:
                    // station at position 2 must have stored value 2, otherwise the dispatcher
                    // reordered the tour.
                    var index = 0; 
                    foreach (var station in stations)
                    {
                        orderAndIdArray = index == this.GetStationOrder(station.Id, TourStorage.CarloOrderTag);
                        if (!orderAndIdArray)
                        {
                            break;
                        }
                        index++;
                    }
                }

                if (orderAndIdArray)
                {
                    return true;
                }
            }
            //there is need for remove old saved values.
            this.RemoveKeys(carloOrders);
            // Both key sets are dropped together so a later check never sees one order without the
            // other.
            this.RemoveKeys(userOrders);
            return false;
        }

        /// <summary>
        /// Gets a stations sort order.
        /// </summary>
        /// <param name="station">The station that order should be aquired.</param>
        /// <returns>the order or -1 if the order could not be retreived</returns>
        public int GetStationOrder(IStation station)
        {
            // Returns -1 when the driver has never stored an order for this station.
            return GetStationOrder(station.Id, TourStorage.UserOrderTag);
        }

        /// <summary>
        /// Saves the given ordering of the stations.
        /// </summary>
        /// <param name="orderedStations">stations to order</param>
        /// <returns>true if the order could be saved.</returns>
        public bool SetStationOrder(IEnumerable<IStation> orderedStations)
        {
            var orderedList = orderedStations.ToList();
            // An order that puts a main station before its associated stations is rejected and
            // nothing is written.
            if (!this.CanStationOrderBeSaved(orderedList))
            {
                // On rejection the previously stored orders stay as they were.
                return false;
            }

            ////save order from carlo which is needed for checking of stations change
            this.SetStationOrderIndividually(orderedList.First().Tour.Stations, TourStorage.CarloOrderTag);
            //save user order
            this.SetStationOrderIndividually(orderedList, TourStorage.UserOrderTag);
            return true;
        }

        /// <summary>
        /// Checks that the orderedStations are in specific order that the associated stations
        /// of a main station are before the main station.
        /// </summary>
        /// <param name="orderedStations">the stations to check.</param>
        /// <returns>true if the order is good.</returns>
        public bool CanStationOrderBeSaved(IEnumerable<IStation> orderedStations)
        {
            // A single pass: an associated station counts as placed only if it appears earlier in
            // the list.
            var orderedList = orderedStations.ToList();
            var foundStationIds = new HashSet<int>();
            foreach (var station in orderedList)
            {
                switch (station.Type)
                {
                    case StationType.MainStation:
                        foreach (var assocStation in station.AssociatedStations)
                        {
                            // Only associated stations of type AssociatedStation must precede
                            // their main station; others linked to it are ignored.
                            if (assocStation.Type == StationType.AssociatedStation && !foundStationIds.Contains(assocStation.Id))
                            {
                                return false;
                            }
                        }
                        break;
                    case StationType.AssociatedStation:
                        // Station types other than these two do not affect the check.
                        foundStationIds.Add(station.Id);
                        break;
                }
            }
            return true;
        }
        
        private int GetStationOrder(int key, string tag)
        {
            return this.GetInt($"{key}{tag}", -1);
        }

        private void SetStationOrderIndividually(IEnumerable<IStation> orderedList, string tag)
        {
            var counter = 0;
            foreach (var orderedStation in orderedList)
            {
                // Positions start at 0 and follow enumeration order, so the first station gets 0.
                this.PutInt($"{orderedStation.Id}{tag}", counter++);
            }
        }

        private void RemoveKeys(IEnumerable<string> keys)
        {
            // A null key list is treated as empty.
            foreach (var key in keys ?? new List<string>())
            {
                KeyValue _;
                this.TryRemove(key, out _);
            }
        }

    }
}
