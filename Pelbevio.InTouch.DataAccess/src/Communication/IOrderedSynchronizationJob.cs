using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// A job that syncs one entry at a time, so a consumer can interleave several jobs by their
    /// next timestamp.
    /// </summary>
    interface IOrderedSynchronizationJob
    {
        /// <summary>
        /// Indicates if this instance of job could sync at the moment.
        /// If returns false, the consumer is not allowed to call SyncNextAsync method
        /// </summary>
        bool CanSync { get; }

        /// <summary>
        /// Synchronizes only one next entry synchronously ignoring the rest, if possible
        /// </summary>
        /// <returns>(-1) - Error. 0 - Busy. 1 - OK.</returns>
        Task<int> SynchronizeNextAsync(CancellationToken token);

        /// <summary>
        /// Gets the TimeStamp by which the next Item would be ordered and synced
        /// If no items currently to sync, returns null
        /// </summary>
        DateTimeOffset? GetNextTimestamp();
    }
}
