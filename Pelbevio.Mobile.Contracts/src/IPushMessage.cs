/*
 * Push message fields: its type, a modification counter, a session id and the sent time as a long.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IPushMessage
    {
        PushMessageType Type { get; }

        int ModificationCounter { get; }

        string SessionId { get; }

        long SentTime { get; }
    }
}
