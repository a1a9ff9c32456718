using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Data access layer contract, providing access to the data defined in tour driver application.
    /// </summary>
    public interface ITourDataRepository : IDataRepositoryBase
    {
        /// <summary>
        /// Gets a collections of <see cref="ITour" /> instances, referring to the active tour already received
        /// from the server and saved to local DB.
        /// </summary>
        IEnumerable<ITour> ActiveTours { get; }

        /// <summary>
        /// Gets or sets the selected active tour.
        /// </summary>
        ITour SelectedActiveTour { get; set; }

        /// <summary>
        /// Accesses the actual tour data from the server and updates it in the local DB.
        /// </summary>
        /// <returns>A list of all active tours of the current driver.</returns>
        IEnumerable<ITour> AccessTourData();

        /// <summary>
        /// Acknowledges a received tour to the server.
        /// </summary>
        /// <param name="tourId">The tour identifier.</param>
        /// <returns>A <see cref="Task" /> instance to await the transfer.</returns>
        Task AcknowledgeTourAsync(int tourId);

        /// <summary>
        /// Sets the status of a tour and transfers this to the server.
        /// </summary>
        /// <param name="tour">The tour concerned.</param>
        /// <param name="newTourStatus">The new tour status.</param>
        /// <returns>A <see cref="Task" /> instance to await the transfer.</returns>
        Task SetTourStatusAsync(ITour tour, TourStatus newTourStatus);

        /// <summary>
        /// Sets the status of a tour station and transfers this to the server.
        /// </summary>
        /// <param name="station">The tour station concerned.</param>
        /// <param name="newStationStatus">The new status of the tour station.</param>
        /// <param name="textInfo">Optional text info related to the status.</param>
        /// <param name="isLastManual">Indicates whether a last manual changed has been performed by the user.</param>
        /// <param name="checklist">Is this a checklist?</param>
        /// <returns>A <see cref="Task" /> instance to await the transfer.</returns>
        Task SetStationStatusAsync(IStation station, StationStatus newStationStatus, string textInfo, bool isLastManual, bool checklist);

        /// <summary>
        /// Sets the status of a tour station to the status FAULT .
        /// </summary>
        /// <param name="station">The tour station concerned.</param>
        /// <param name="errorText">The error text</param>
        /// <param name="setTourStopIncomplete">Indicates whether sets the current tour stop to incomplete.</param>
        /// <param name="checklist">The ckecklist corresponding to a checklist error.</param>
        /// <returns>A <see cref="Task" /> instance to await the transfer.</returns>
        Task SetErrorStatusAsync(IStation station, string errorText, bool setTourStopIncomplete, IChecklist checklist);

        /// <summary>
        /// Gets the tour storage manager for a tour.
        /// </summary>
        /// <param name="station">The tour station concerned.</param>
        /// <returns>The tour storage enumerator.</returns>
        ITourStorage GetTourStorage(IStation station);

        /// <summary>
        /// Gets the tour storage manager for a tour.
        /// </summary>
        /// <param name="tourId">The tour identifier.</param>
        /// <returns>The tour storage enumerator.</returns>
        ITourStorage GetTourStorage(int tourId);

        /// <summary>
        /// Gets the loading units storage manager.
        /// </summary>
        /// <param name="station">The tour station concerned.</param>
        /// <returns>The loading units storage enumerator.</returns>
        ILoadingUnitsStorage GetLoadingUnitsStorage(IStation station);

        /// <summary>
        /// Adds a new scanning code.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="sscc">The scanning code data.</param>
        /// <param name="config">The SSCC configuration.</param>
        /// <param name="master">The master scanning code.</param>
        Task<ISscc> AddScanningCodeAsync(IPosition position, string sscc, ISccConfiguration config, string master);

        /// <summary>
        /// Sets the scanning code.
        /// </summary>
        /// <param name="sscc">The SSCC.</param>
        /// <param name="config">The SSCC configuration.</param>
        /// <param name="master">The master code.</param>
        /// <returns>A <see cref="Task" /> instance to await the action.</returns>
        Task SetScanningCodeAsync(ISscc sscc, ISccConfiguration config, string master);

        /// <summary>
        /// Deletes the scanning code.
        /// </summary>
        /// <param name="sscc">The SSCC.</param>
        Task DeleteScanningCodeAsync(ISscc sscc);

        /// <summary>
        /// Creates a new order item.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>The new created position.</returns>
        IPosition CreateOrderItem(IStation station);

        /// <summary>
        /// Updates an order item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="selectedArticle">The selected article.</param>
        /// <param name="selectedPackaging">The selected packaging.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="unloadStation">The unload station.</param>
        Task UpdateOrderItemAsync(IPosition position, string selectedArticle, string selectedPackaging, int amount, IStation unloadStation);

        /// <summary>
        /// Deletes an order item.
        /// </summary>
        /// <param name="position">The position.</param>
        Task DeleteOrderItemAsync(IPosition position);

        /// <summary>
        /// Sends a driving state action request.
        /// </summary>
        /// <param name="drivingStateAction">The driving state action.</param>
        Task UpdateDrivingStatusAsync(DrivingStateAction drivingStateAction);

        /// <summary>
        /// Causes all changes to be triggered.
        /// </summary>
        /// <param name="withSynchronization">Indicates whether to start a synchronization now.</param>
        Task TriggerChangesAsync(bool withSynchronization = true);
    }
}
