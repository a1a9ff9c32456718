/*
 * Driving period extended with a session id, creation and XML timestamps, and the ISyncable
 * contract.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IDrivingPeriodEx : IDrivingPeriod, ICreationTimestamp, IXmlTimestamp, ISyncable
    {
        string SessionId { get; }
    }
}
