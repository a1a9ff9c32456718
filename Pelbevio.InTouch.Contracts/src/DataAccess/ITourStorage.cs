using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Data access layer contract, providing access to the data defined in tour driver application.
    /// </summary>
    public interface ITourStorage : IInTouchStorage
    {
        /// <summary>
        /// Determines whether the stored tour's station order is still valid.
        /// </summary>
        /// <param name="tour">The tour.</param>
        /// <returns>
        /// <c>true</c> if the stations are the same as those of <paramref name="tour" />; otherwise <c>false</c>.
        /// </returns>
        bool IsStoredTourOrderStillValid(ITour tour);

        /// <summary>
        /// Gets the station order of a given station.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>The station order or <c>-1</c> if unknown.</returns>
        int GetStationOrder(IStation station);

        /// <summary>
        /// Sets the station order from the ordered stations and then triggers the data changed event.
        ///             This method a) checks whether the given stations are exactly the same as the already stored,
        ///             and b) checks whether the change is allowed for the given station status.
        /// </summary>
        /// <param name="orderedStations">The ordered stations.</param>
        /// <returns>
        /// <c>true</c> if the ordered stations could be applied; otherwise <c>false</c>.
        /// </returns>
        bool SetStationOrder(IEnumerable<IStation> orderedStations);

        /// <summary>
        /// Determines whether the stored tour's station order can be changed given.
        /// </summary>
        /// <param name="orderedStations">The ordered stations.</param>
        /// <returns>
        /// <c>true</c> if the stations can be applied; otherwise <c>false</c>.
        /// </returns>
        bool CanStationOrderBeSaved(IEnumerable<IStation> orderedStations);
    }
}
