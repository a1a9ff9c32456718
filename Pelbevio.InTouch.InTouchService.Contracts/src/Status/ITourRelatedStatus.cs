/*
 * Extends IGenericStatus with the id of the tour the status concerns.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    public interface ITourRelatedStatus : IGenericStatus
    {
        int TourId { get; set; }
    }
}
