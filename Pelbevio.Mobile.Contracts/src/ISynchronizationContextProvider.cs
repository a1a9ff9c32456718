/*
 * Supplies two SynchronizationContext instances, one for worker threads and one for the UI thread.
 */
using System.Threading;

namespace Pelbevio.Mobile.Contracts
{
    public interface ISynchronizationContextProvider
    {
        SynchronizationContext WorkerSynchronizationContext { get; }

        SynchronizationContext UiSynchronizationContext { get; }
    }
}
