/*
 * One row of a stop list: the station, its caption and description, a settable selection flag, and
 * images for station type and status.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IStopListElementViewModel : IViewModelBase
    {
        IStation Stop { get; }
        string Caption { get; }
        string Description { get; }
        bool IsSelected { get; set; }
        ImageSource StationTypeImageSource { get; }
        ImageSource StatusImageSource { get; }
    }
}
