/*
 * Extension that treats the Sent, Pending, Error and UpdateSent tour statuses as internal; every
 * other status value returns false.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts
{
    public static class TourStatusEx
    {
        public static bool IsInternal(this TourStatus status)
        {
            switch (status)
            {
                case TourStatus.Sent:
                case TourStatus.Pending:
                case TourStatus.Error:
                case TourStatus.UpdateSent:
                    return true; ;
            }

            return false;
        }
    }
}
