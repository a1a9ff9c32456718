using System;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the menu bar in the top left corner of the main application, that is displayed when there is no tour loaded.
    /// </summary>
    public interface IMenuInteraction
    {
        /// <summary>
        ///  Driver has tapped the menu bar item to shut down the application.
        /// </summary>
        event EventHandler ApplicationQuitRequest;

        /// <summary>
        ///  Driver has tapped the menu bar item to log off from the current company.
        /// </summary>
        event EventHandler CompanyLogOffRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to log off from the current driver.
        /// </summary>
        event EventHandler LogOffRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to load new tours.
        /// </summary>
        event EventHandler TourRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to show message data in a new UI dialog (UI part).
        /// </summary>
        event EventHandler MessageRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to show menu options in a new UI dialog.
        /// </summary>
        event EventHandler OptionsRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to refresh synchronisation in order to update possibly updated data in the main view.
        /// </summary>
        event EventHandler RefreshRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to show the gereral checklists.
        /// </summary>
        event EventHandler ChecklistsRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to switch to the edit mode.
        /// </summary>
        event EventHandler EditRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to save the values in the editor.
        /// </summary>
        event EventHandler EditAcceptRequest;

        /// <summary>
        /// Driver has tapped the menu bar item to cancel the values in the editor and switch back to the main view.
        /// </summary>
        event EventHandler EditCancelRequest;

        /// <summary>
        /// Driver has clicked on a drivingstate
        /// </summary>
        event EventHandler<DrivingStateEventArgs> DrivingStateChangeRequest;

        /// <summary>
        /// Driver has clicked on a drivingstate (hidden buttons)
        /// </summary>
        event EventHandler<DrivingStateEventArgs> DirectDrivingStateSet;

        /// <summary>
        /// Playground for recognition that a station has been clicked.
        /// </summary>
        event EventHandler<StationEventArgs> StationClick;

        /// <summary>
        /// Gets or sets the number of new tours.
        /// </summary>
        int NewTourCount { get; set; }

        /// <summary>
        /// Gets or sets the number of new messages.
        /// </summary>
        int NewMessageCount { get; set; }

        /// <summary>
        /// Gets or sets whether the menu entry for closing the application is enabled.
        /// </summary>
        bool AllowApplicationExit { get; set; }

        /// <summary>
        /// Gets or sets whether the menu entry for closing the current company is enabled.
        /// </summary>
        bool AllowCompanyLogoff { get; set; }

        /// <summary>
        /// Gets or sets whether there is a gps problem.
        /// </summary>
        bool GpsProblem { get; set; }

        /// <summary>
        /// Gets or sets whether there is a comunication problem.
        /// </summary>
        bool ComunicationProblem { get; set; }

        /// <summary>
        /// Gets or sets whether the driving periods should be displayed
        /// </summary>
        bool HideDrivingPeriods { get; set; }

        /// <summary>
        /// Gets or sets whether the allow checklist flag
        /// </summary>
        bool AllowChecklist { get; set; }

        /// <summary>
        /// Gets or sets whether the allow edit button is enabled
        /// </summary>
        bool AllowEdit { get; set; }

        /// <summary>
        /// Gets or sets whether the show edit button is visible.
        /// </summary>
        bool ShowEdit { get; set; }

        /// <summary>
        /// Sets the drving state with the given timestamp.
        /// </summary>
        /// <param name="drivingState">The selected driving state.</param>
        /// <param name="stamp">The timestamp.</param>
        void SetDrivingState(DrivingState drivingState, DateTime stamp);
    }
}
