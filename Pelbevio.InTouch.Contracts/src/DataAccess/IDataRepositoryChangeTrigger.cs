/*
 * Lets callers raise a data refresh, optionally with synchronization, or raise synchronization
 * alone.
 */
namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IDataRepositoryChangeTrigger
    {
        void TriggerDataRefreshed( bool withSynchronization );

        void TriggerSynchronization();
    }
}
