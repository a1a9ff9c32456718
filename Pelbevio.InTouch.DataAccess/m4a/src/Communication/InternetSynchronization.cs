namespace Pelbevio.InTouch.DataAccess.Communication {
    using System.Linq;
    using System.Threading;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// Sends the queued statuses of a collection oldest first and takes each one the server accepted out
    /// of the queue; the first one refused stays at the head, so the server gets them in order.
    /// </summary>
    class InternetSynchronization<TElement> : ISynchronizationJob where TElement : class {
        private static readonly ILog log = LogManager.GetLogger(typeof(InternetSynchronization<TElement>));

        private readonly Transmit<TElement> communication;

        private readonly IPersistentCollection<TElement> sourceCollection;

        private readonly string logTag;

        public InternetSynchronization(Transmit<TElement> communication, IPersistentCollection<TElement> source, string tag) {
            this.communication = communication;
            this.sourceCollection = source;
            this.logTag = tag;
        }

        public virtual bool Synchronize(CancellationToken token) {
            var result = false;
            try {
                TElement item;
                while (!token.IsCancellationRequested && (item = this.sourceCollection.FirstOrDefault()) != null) {
                    log.DebugFormat("{0} Synchronize {1}", this.logTag, item);
                    if (!this.communication(item, token)) {
                        break;
                    }

                    this.sourceCollection.TryTake(out item);
                    result = true;
                }
            }
            finally {
                if (result) {
                    this.sourceCollection.SaveAll();
                }
            }

            return result;
        }
    }
}
