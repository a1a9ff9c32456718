/*
 * A web page view: its source string, with back and refresh commands.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IWebViewModel : IViewModelBase
    {
        string Source { get; }
        ICustomCommand BackCommand { get; }
        ICustomCommand RefreshCommand { get; }
    }
}
