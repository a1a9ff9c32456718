/*
 * Contract for a tour's details: its stops as list rows, the active stop, and a settable
 * master-details mode. An edit mode, with confirm and cancel, goes with the permission to reorder
 * stations. Tour-level commands for reject/accept, reset and start/end each have a visibility
 * flag. NavigateToStop takes one of the rows.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ITourDetailsViewModel : IViewModelBase
    {
        IStopDetailsViewModel ActiveStopViewModel { get; }
        SmartObservableCollection<IStopListElementViewModel> Stops { get; }
        bool MasterDetailsMode { get; set; }
        bool EditMode { get; }
        bool IsStationsReorderAllowed { get; }
        bool ShowFinishedStation { get; }
        bool IsRejectAcceptVisible { get; }
        bool IsResetVisible { get; }
        bool IsTourStartVisible { get; }
        bool IsTourEndVisible { get; }
        ICustomCommand EditingCommand { get; }
        ICustomCommand ConfirmEditCommand { get; }
        ICustomCommand CancelEditCommand { get; }
        ICustomCommand ToggleFinishedStationsCommand { get; }
        ICustomCommand TourRejectAcceptCommand { get; }
        ICustomCommand TourResetCommand { get; }
        ICustomCommand TourStartEndCommand { get; }
        void NavigateToStop(IStopListElementViewModel stopViewModel);
    }
}
