using System;
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the station tab in the main view.
    /// </summary>
    public interface IStationInteraction
    {
        /// <summary>
        /// Driver has tapped the button to accept the loaded tours.
        /// </summary>
        event EventHandler<TourEventArgs> AcceptTour;

        /// <summary>
        /// Driver has tapped the button to decline the selected tour.
        /// </summary>
        event EventHandler<TourEventArgs> DeclineTour;

        /// <summary>
        /// Driver has tapped the button to decline the selected tour (without message dialog).
        /// </summary>
        event EventHandler<TourEventArgs> DeclineTourNoDialog;

        /// <summary>
        /// Driver has tapped the button to start the selected tour.
        /// </summary>
        event EventHandler<TourEventArgs> StartTour;

        /// <summary>
        /// Driver has tapped the button to reset the selected tour.
        /// </summary>
        event EventHandler<TourEventArgs> ResetTour;

        /// <summary>
        /// Driver has tapped the button to end the selected tour.
        /// </summary>
        event EventHandler<TourEventArgs> EndTour;

        /// <summary>
        /// Driver wants to show station details.
        /// </summary>
        event EventHandler<StationEventArgs> ShowDetails;

        /// <summary>
        /// Directly station status change
        /// </summary>
        event EventHandler<StationStatusEventArgs> DirectStationStatus;

        /// <summary>
        /// Directly with after changing station status
        /// </summary>
        event EventHandler<StationStatusDialogEventArgs> ShowStatusSelectionDialog;

        /// <summary>
        /// Talk to controller to give us the besible actions for the tour.
        /// </summary>
        event EventHandler<TourEventArgs> RequestPossibleTourActions;

        /// <summary>
        /// Driver has reordered stations.
        /// </summary>
        event EventHandler<ReorderStationsEventArgs> ReorderStations;

        /// <summary>
        /// Gets the selected station (single selection only allowed)
        /// </summary>
        IList<IPresentationStation> SelectedStations { get; }

        /// <summary>
        /// Gets or sets whether the accept button should be enabled
        /// </summary>
        bool TourAcceptAllowed { get; set; }

        /// <summary>
        /// Gets or sets whether the reset button should be enabled
        /// </summary>
        bool TourResetAllowed { get; set; }

        /// <summary>
        /// Gets or sets whether the end button should be enabled
        /// </summary>
        bool TourEndAllowed { get; set; }

        /// <summary>
        /// Gets or sets whether the start button should be enabled
        /// </summary>
        bool TourStartAllowed { get; set; }

        /// <summary>
        /// Gets whether the controls are shown in the master/details mode
        /// </summary>
        bool IsMasterDetailsMode { get; }

        /// <summary>
        /// Shows the user interface
        /// </summary>
        void Show();

        /// <summary>
        /// Updates the data available in the ui
        /// </summary>
        /// <param name="tour">tour that is loaded atm</param>
        /// <param name="station">selected station</param>
        void Update(IPresentationTour tour, IPresentationStation station);

        /// <summary>
        /// Activates or deactivates the item in the master list.
        /// </summary>
        /// <param name="station">The Station.</param>
        /// <param name="active">Active or not.</param>
        void SetStationItemActive(IPresentationStation station, bool active);
    }
}
