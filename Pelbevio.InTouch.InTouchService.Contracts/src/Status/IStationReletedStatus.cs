/*
 * Extends IGenericStatus with the id of the station the status concerns.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    public interface IStationReletedStatus : IGenericStatus
    {
        int StationId { get; set; }
    }
}
