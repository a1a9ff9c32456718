/*
 * Message status tied to a session id, with a creation timestamp and a settable acknowledgment
 * flag.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IMessageStatusEx : IMessageStatus, ICreationTimestamp
    {
        string SessionId { get; }

        bool Acknowledgment { get; set; }
    }
}
