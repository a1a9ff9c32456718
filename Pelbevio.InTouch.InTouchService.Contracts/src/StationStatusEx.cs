/*
 * Extension that reports a station status as visible only for Unknown, Accepted, InProgress,
 * Closed, Departed or Canceled; any other enum value returns false.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts
{
    public static class StationStatusEx
    {
        public static bool IsVisible(this StationStatus status)
        {
            return (status == StationStatus.Unknown)
                || (status == StationStatus.Accepted)
                || (status == StationStatus.InProgress)
                || (status == StationStatus.Closed)
                || (status == StationStatus.Departed)
                || (status == StationStatus.Canceled);
        }
    }
}
