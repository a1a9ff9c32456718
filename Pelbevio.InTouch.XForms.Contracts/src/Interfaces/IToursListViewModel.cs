/*
 * The tours list: its rows, a settable refreshing flag with a refresh command, and a command to
 * show a tour.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IToursListViewModel : IViewModelBase
    {
        SmartObservableCollection<IToursListElementViewModel> ToursList { get; }
        bool IsRefreshing { get; set; }
        ICustomCommand RefreshCommand { get; }
        ICustomCommand ShowTourPageCommand { get; }
    }
}
