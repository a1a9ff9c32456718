/*
 * Wraps SynchronizationBase<T> around one persistent collection so it can run as a full sync job
 * or as an ordered job that sends one item per call. Filtering, ordering and sending happen in the
 * base class methods called here. This class adds a save of the collection whenever a call reports
 * at least one item.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal sealed class InternetSynchronization<T> : SynchronizationBase<T>, ISynchronizationJob, IOrderedSynchronizationJob where T : class, ISyncable
    {
        private readonly IPersistentCollection<T> sourceCollection;

        public InternetSynchronization(Func<T, CancellationToken, Task<bool>> communication, IPersistentCollection<T> source, string tag, Func<T, bool> filter = null) : base(communication, tag, filter)
        {
            this.sourceCollection = source;
        }

        public bool CanSync => AnythingToSync(sourceCollection);

        public DateTimeOffset? GetNextTimestamp()
        {
            return GetNextTimestamp(sourceCollection);
        }

        public async Task<int> SynchronizeAsync(CancellationToken token)
        {
            int res = 0;

            try
            {
                res = await SynchronizeAsync(sourceCollection, token);
            }
            finally
            {
                // If the base call throws, res stays 0, nothing is saved and the exception
                // propagates.
                if (res > 0)
                {
                    await sourceCollection.SaveAsync();
                }
            }

            return res;
        }

        public async Task<int> SynchronizeNextAsync(CancellationToken token)
        {
            int res = 0;

            try
            {
                res = await SynchronizeNextAsync(sourceCollection, token);
            }
            finally
            {
                if (res > 0)
                {
                    // Same rule as SynchronizeAsync: the collection is saved only when an item was
                    // reported as synchronized.
                    await sourceCollection.SaveAsync();
                }
            }

            return res;
        }
    }
}
