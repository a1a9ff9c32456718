/*
 * Sends every value of a persistent dictionary through a transmit delegate one at a time,
 * optionally sorted by a caller-supplied key. It saves the dictionary afterwards if at least one
 * send reported success. Cancellation is checked between items, so a request stops the pass before
 * the next send.
 */
namespace Pelbevio.InTouch.DataAccess.Communication {
    using System;
    using System.Linq;
    using System.Threading;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.Mobile.Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;
    class DictionarySynchronization<TElement, TKey> : ISynchronizationJob where TElement : class {
        private readonly string logTag;
        private readonly Transmit<TElement> communication;
        private readonly IPersistentDictionary<TElement, TKey> sourceCollection;

        private readonly Func<TElement, object> orderSelector;

        /// <summary>
        /// orderSelector is optional; when it is null, values are sent in the order the dictionary
        /// enumerates them.
        /// </summary>
        public DictionarySynchronization(Transmit<TElement> communication, IPersistentDictionary<TElement, TKey> dictionary, string tag, Func<TElement, object> orderSelector = null) {
            this.sourceCollection = dictionary;
            this.logTag = tag;
            this.communication = communication;
            this.orderSelector = orderSelector;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(TElement));

        public virtual bool Synchronize(CancellationToken token) {
            var result = false;
            try {
                if (this.sourceCollection.Any()) {
                    log.DebugFormat("{0} Synchronize {1}", this.logTag, this.sourceCollection.Count);
                }

                // ToList takes a snapshot of the values, so the loop does not enumerate the
                // dictionary itself while the delegate runs.
                var dictionary = this.orderSelector == null ? this.sourceCollection.Values.ToList() : this.sourceCollection.Values.OrderBy(this.orderSelector).ToList();
                foreach (var item in dictionary) {
                    if (token.IsCancellationRequested) {
                        log.DebugFormat("{0} Synchronize cancel requested", this.logTag);
                        break;
                    }

                    // Accumulating with OR means one successful send is enough to trigger the
                    // save, even if later sends return false.
                    result |= this.communication(item, token);
                }
            }
            finally {
                // Because this runs in finally, successes already recorded are saved even when a
                // later send throws.
                if (result) {
                    this.sourceCollection.Save();
                }
            }

            return result;
        }
    }
}
