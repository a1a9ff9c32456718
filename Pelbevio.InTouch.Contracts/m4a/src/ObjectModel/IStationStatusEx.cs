/*
 * Station status tied to a session id and carrying a creation timestamp.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IStationStatusEx : IStationStatus, ICreationTimestamp
    {
        string SessionId { get; }
    }
}
