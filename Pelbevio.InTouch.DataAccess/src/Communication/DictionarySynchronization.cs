/*
 * Adapts a persistent dictionary to the synchronization jobs. Filtering, sending and timestamp
 * lookup are base-class calls over the dictionary's values; this class adds looping, error logging
 * and saving. SynchronizeAsync sends all pending items in repeated passes. SynchronizeNextAsync
 * sends a single item for the session scheduler, which uses CanSync and GetNextTimestamp to choose
 * among jobs.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    sealed class DictionarySynchronization<TElement, TKey> : SynchronizationBase<TElement>, ISynchronizationJob, IOrderedSynchronizationJob
    where TElement : class, ISyncable
    {
        private readonly IPersistentDictionary<TElement, TKey> sourceCollection;
        public DictionarySynchronization(Func<TElement, CancellationToken, Task<bool>> communication, IPersistentDictionary<TElement, TKey> dictionary, string tag, Func<TElement, bool> filter = null)
            : base(communication, tag, filter)
        {
            sourceCollection = dictionary;
        }

        #region ISynchronizationJob impl
        /// <summary>
        /// Both are evaluated against the current values on each access, so the scheduler sees
        /// items added or sent since its last round.
        /// </summary>
        public bool CanSync => AnythingToSync(sourceCollection.Values);
        public DateTimeOffset? GetNextTimestamp() => GetNextTimestamp(sourceCollection.Values);

        /// <summary>(Try to) sends all pending items immediately</summary>
        /// <returns>Number of items sent</returns>
        public async Task<int> SynchronizeAsync(CancellationToken token)
        {
            int recordSent = 0;
            int passSent;
            try
            {
                // Passes repeat until one sends nothing or cancellation is requested; an exception
                // ends the loop, but the counts from earlier passes are kept.
                do
                {
                    passSent = await SynchronizeAsync(sourceCollection.Values, token);
                    recordSent += passSent;
                } while (passSent > 0 && !token.IsCancellationRequested);
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            // The counts of all passes are summed, so the save runs whenever any pass sent items.
            if (recordSent > 0)
                await sourceCollection.SaveAsync();

            return recordSent;
        }

        /// <summary>Sends first pending item</summary>
        /// <returns>1 if item was sent, 0 otherwise</returns>
        public async Task<int> SynchronizeNextAsync(CancellationToken token)
        {
            int recordSent = 0;

            try
            {
                recordSent = await SynchronizeNextAsync(sourceCollection.Values, token);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            // Saves after each item that was sent, so progress persists between scheduler rounds.
            if (recordSent > 0)
                await sourceCollection.SaveAsync();

            return recordSent;
        }
        #endregion
    }
}
