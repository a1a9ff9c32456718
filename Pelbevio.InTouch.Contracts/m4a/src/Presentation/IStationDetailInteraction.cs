using System;
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the dialog showing the details of a station.
    /// </summary>
    public interface IStationDetailInteraction : ILocalStringProvider
    {
        /// <summary>
        /// Driver has tapped on function button in station view.
        /// </summary>
        event EventHandler<FunctionsDialogEventArgs> FunctionsRequest;

        /// <summary>
        /// Fired when the driving state change directly
        /// </summary>
        event EventHandler<StationStatusEventArgs> DirectStationStatus;

        /// <summary>
        /// User requested the station status detail after the status has changed
        /// </summary>
        event EventHandler<StationEventArgs> ShowStatusSelectionDialog;

        /// <summary>
        /// Fired when the user selects a station for activation
        /// </summary>
        event EventHandler<StationEventArgs> RequestStationActivation;

        /// <summary>
        /// Fired when the user requests the signature dialog.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> SignatureRequest;

        /// <summary>
        /// Fired when the user requests the camera dialog.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> TakePictureRequest;

        /// <summary>
        /// Fired when the user requests the gallery dialog.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> OpenGalleryRequest;

        /// <summary>
        /// Fired when the user requests the previous station.
        /// </summary>
        event EventHandler RequestPrevStationActivation;

        /// <summary>
        /// Fired when the user requests the next station.
        /// </summary>
        event EventHandler RequestNextStationActivation;

        /// <summary>
        /// Fired when the user requests a navigation to the selected type.
        /// </summary>
        event EventHandler<NavigationSelectionArgs> RequestExternalNavigation;

        /// <summary>
        /// Gets the status user right
        /// </summary>
        UserRights StatusUserRightArrival { get; set; }

        /// <summary>
        /// Gets the status user right
        /// </summary>
        UserRights StatusUserRightBeginLoadingUnloading { get; set; }

        /// <summary>
        /// Gets the status user right
        /// </summary>
        UserRights StatusUserRightEndLoadingUnloading { get; set; }

        /// <summary>
        /// Gets the status user right
        /// </summary>
        UserRights StatusUserRightDeparture { get; set; }

        /// <summary>
        /// Gets or sets whether the previous station is available or not.
        /// </summary>
        bool PrevPossible { get; set; }

        /// <summary>
        /// Gets or sets whether the next station is available or not.
        /// </summary>
        bool NextPossible { get; set; }

        /// <summary>
        /// Gets or sets whether the weight was set manually.
        /// </summary>
        bool WeightSetManually { get; set; }

        /// <summary>
        /// Gets or sets whether the functions are enabled.
        /// </summary>
        bool FunctionsEnabled { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Updates the station and all containing information.
        /// </summary>
        /// <param name="station">The station to be displayed</param>
        void UpdateStation(IPresentationStation station);

        /// <summary>
        /// Updates the displayed information.
        /// </summary>
        void Update();

        /// <summary>
        /// Sets the list of possible navigation options to be displayed to the user for manual start of a navigation.
        /// </summary>
        /// <param name="navigationTypes">The list of possible navigation options.</param>
        void SetNavigationList(IList<NavigationType> navigationTypes);

        /// <summary>
        /// Updates the position list of displayed postions.
        /// </summary>
        /// <param name="positions">The positions to show.</param>
        /// <param name="checklist">The checklist that should be displayed.</param>
        /// <param name="storageProvider">The storage provider.</param>
        void UpdatePosition(IEnumerable<IPosition> positions, IChecklist checklist, System.Func<IPosition, IChecklist, IChecklistStorage> storageProvider);

        /// <summary>
        /// Starts the camera/signature interaction that is requested by the checklist interaction
        /// </summary>
        /// <param name="file">The file that should be filled (either picture or signature).</param>
        /// <param name="itemNumber">ItemNumber that corresponds to the checklist row.</param>
        /// <param name="requestCode">The requested dialog (either camera or signature).</param>
        void StartCameraInteraction(IFile file, long itemNumber, int requestCode);

        /// <summary>
        /// Persists the changed checklist for the position (right side in fullscreen mode).
        /// </summary>
        void SavePositionChecklist();
    }
}
