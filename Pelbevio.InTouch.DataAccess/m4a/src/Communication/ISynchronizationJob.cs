using System.Threading;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// Sends the contribution of one store to the server; DataSynchronization runs the jobs in turn.
    /// </summary>
    interface ISynchronizationJob
    {
        /// <summary>
        /// True when something was sent (the store then changed and was saved).
        /// </summary>
        bool Synchronize(CancellationToken token);
    }

    /// <summary>
    /// Sends one item (or batch) to the server; true when the server took it.
    /// </summary>
    delegate bool Transmit<in T>(T item, CancellationToken token);
}
