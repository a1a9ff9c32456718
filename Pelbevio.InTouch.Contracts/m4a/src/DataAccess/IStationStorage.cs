/*
 * Key-value storage for one tour that also keeps an order number per station, a version number and
 * a count of stored values.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IStationStorage : IInTouchStorage
    {
        int Version { get; }

        int ValuesCount { get; }
        
        int GetStationOrder(IStation station);

        void SetStationOrder(IStation station, int order);
    }
}
