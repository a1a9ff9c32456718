/*
 * Update is an alias of RefreshSession, and None is the default zero value.
 */
namespace Pelbevio.Mobile.Contracts
{
    public enum PushMessageType
    {
        None,
        RefreshSession,
        Update = RefreshSession,
    }
}
