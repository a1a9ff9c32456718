/*
 * Contract for the details of one stop. It holds the station and the texts shown for it: address,
 * detail lines, tour stop lines, status text and contact. It also holds associated stations,
 * attachments and position view models, each list with a flag or header where one exists. Commands
 * cover changing or selecting the stop status, refreshing, calling the contact, external
 * navigation, adding positions and finishing overs, and showing or hiding optional SSCCs. Further
 * commands cover the checklist, signature, manual loading unit return, pictures, documents, a stop
 * problem and reset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IStopDetailsViewModel : IViewModelBase
    {
        IStation Station { get; }
        /// <summary>
        /// Both IsEnabled and IsRefreshing are settable, so a view can set the enabled and
        /// refreshing state as well as read it.
        /// </summary>
        bool IsEnabled { get; set; }
        bool IsRefreshing { get; set; }
        bool IsFinished { get; }
        string Address { get; }
        IList<string> Details { get; }
        long CarloTourNr { get; }
        string[] TourStopLines { get; }
        string StopStatusText { get; }
        INavigationTarget NavigationTargetAddress { get; }
        string ContactName { get; }
        bool IsClassicContactVisible { get; }
        bool HasAssociatedStations { get; }
        string AssociatedStopsHeader { get; }
        SmartObservableCollection<IStationAddressViewModel> AssociatedStations { get; }
        bool HasAttachments { get; }
        SmartObservableCollection<IAttachmentViewModel> Attachments { get; }
        SmartObservableCollection<IPositionViewModel> PositionsViewModels { get; }
        bool StopCanChangeStatus { get; }
        ImageSource StopChangeStatusImage { get; }
        string StopChangeStatusText { get; }
        ICustomCommand StopChangeStatusCommand { get; }
        ICustomCommand StopSelectStatusCommand { get; }
        ICustomCommand RefreshCommand { get; }
        ICustomCommand CallContactCommand { get; }
        /// <summary>
        /// The only generic command here: its parameter is an INavigationTarget, the same type as
        /// NavigationTargetAddress.
        /// </summary>
        ICustomCommand<INavigationTarget> OpenExternalNavigationCommand { get; }
        ICustomCommand AddPositionCommand { get; }
        ICustomCommand AddOversDoneCommand { get; }
        ICustomCommand ShowOptionalSsccCommand { get; }
        ICustomCommand HideOptionalSsccCommand { get; }
        ICustomCommand OpenChecklistCommand { get; }
        ICustomCommand OpenSignatureCommand { get; }
        ICustomCommand SetManuallyLoadingUnitReturn { get; }
        ICustomCommand TakePictureCommand { get; }
        ICustomCommand PickPictureCommand { get; }
        ICustomCommand AttachDocumentCommand { get; }
        ICustomCommand ScanDocumentCommand { get; }
        ICustomCommand StopProblemCommand { get; }
        ICustomCommand StopResetCommand { get; }
        /// <summary>
        /// Sets the stop to the given StationStatus; callers await the returned task for the change
        /// to finish.
        /// </summary>
        Task TrySetStatusAsync(StationStatus status);
    }
}
