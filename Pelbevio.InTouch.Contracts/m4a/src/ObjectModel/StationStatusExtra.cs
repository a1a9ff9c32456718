/*
 * Decides whether an action trigger matches a station status.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public static class StationStatusExtra
    {
        public static bool IsMatchActionTrigger(
            this StationStatus status, ActionTrigger trigger)
        {
            // Exactly four pairs match: Incoming with OnArrive, Confirmed with OnConfirm,
            // Completed with OnExecute, and Failed with OnFail. For example, Completed with
            // OnConfirm returns false.
            return (status == StationStatus.Incoming && trigger == ActionTrigger.OnArrive)
                   || (status == StationStatus.Confirmed && trigger == ActionTrigger.OnConfirm)
                   || (status == StationStatus.Completed && trigger == ActionTrigger.OnExecute)
                   || (status == StationStatus.Failed && trigger == ActionTrigger.OnFail);
        }
    }
}
