/*
 * A carousel of stop detail view models with a settable int Position and an active stop.
 */
using System.Collections.Generic;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IStopCarouselViewModel : IViewModelBase
    {
        IStopDetailsViewModel ActiveStopViewModel { get; }
        IList<IStopDetailsViewModel> Stops { get; }
        int Position { get; set; }
    }
}
