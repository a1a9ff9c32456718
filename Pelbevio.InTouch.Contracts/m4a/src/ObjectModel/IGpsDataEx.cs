/*
 * GPS data record tied to a session id, with a creation timestamp.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IGpsDataEx : IGpsData, ICreationTimestamp
    {
        string SessionId { get; }
    }
}
