/*
 * Vehicle message tied to a session id, with a creation timestamp.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IVehicleMessageEx : IMessage, ICreationTimestamp
    {
        string SessionId { get; }
    }
}
