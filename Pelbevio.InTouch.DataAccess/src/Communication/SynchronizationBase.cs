using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// Sends the pending items of a collection oldest first; an item the communication accepted
    /// is marked Sent. Saving the collection is left to the derived job.
    /// </summary>
    internal abstract class SynchronizationBase<T> where T : class, ISyncable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SynchronizationBase<T>));

        private readonly Func<T, CancellationToken, Task<bool>> communication;

        private readonly string logTag;

        private readonly Func<T, bool> filter;

        protected SynchronizationBase(Func<T, CancellationToken, Task<bool>> communication, string tag, Func<T, bool> filter)
        {
            this.communication = communication;
            this.logTag = tag;
            // Without a filter every item not sent yet is pending.
            this.filter = filter ?? (e => !e.Sent);
        }

        protected bool AnythingToSync(IEnumerable<T> items) => Pending(items).Any();

        protected DateTimeOffset? GetNextTimestamp(IEnumerable<T> items) => Pending(items).FirstOrDefault()?.Timestamp;

        /// <returns>Number of items sent</returns>
        protected async Task<int> SynchronizeAsync(IEnumerable<T> items, CancellationToken token)
        {
            int sent = 0;
            foreach (var item in Pending(items).ToList())
            {
                if (token.IsCancellationRequested)
                {
                    log.Debug($"{logTag} Synchronize cancel requested");
                    break;
                }

                sent += await SendAsync(item, token);
            }

            return sent;
        }

        /// <returns>1 if the oldest pending item was sent, 0 otherwise</returns>
        protected async Task<int> SynchronizeNextAsync(IEnumerable<T> items, CancellationToken token)
        {
            var item = Pending(items).FirstOrDefault();
            return item == null || token.IsCancellationRequested ? 0 : await SendAsync(item, token);
        }

        private IEnumerable<T> Pending(IEnumerable<T> items) => (items ?? Enumerable.Empty<T>()).Where(e => e != null && filter(e)).OrderBy(e => e.Timestamp);

        private async Task<int> SendAsync(T item, CancellationToken token)
        {
            log.Debug($"{logTag} Synchronize {item}");
            if (!await communication(item, token))
            {
                return 0;
            }

            item.Sent = true;
            return 1;
        }
    }
}
