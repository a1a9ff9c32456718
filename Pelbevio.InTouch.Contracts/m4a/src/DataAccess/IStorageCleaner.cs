/*
 * Cleans stored data with respect to a given vehicle session.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IStorageCleaner
    {
        void Clean(IVehicleSession session);
    }
}
