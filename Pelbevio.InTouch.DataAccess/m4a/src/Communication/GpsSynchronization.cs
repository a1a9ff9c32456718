/*
 * Drains a persistent GPS collection in batches of up to 20 records and sends each batch through
 * the transmit delegate. This continues until the collection yields nothing or cancellation is
 * requested. Taken records leave the collection and are put back only when a TimeoutException
 * interrupts the batch; that exception is then rethrown. Any other exception discards the batch
 * and is rethrown. SaveAll runs in finally whenever at least one batch was taken.
 */
namespace Pelbevio.InTouch.DataAccess.Communication {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.Mobile.Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;

    class GpsSynchronization : ISynchronizationJob {
        private readonly IPersistentCollection<IGpsDataEx> sourceCollection;

        private readonly Transmit<IEnumerable<IGpsDataEx>> communication;

        private static readonly ILog log = LogManager.GetLogger(typeof(GpsSynchronization));

        public GpsSynchronization(Transmit<IEnumerable<IGpsDataEx>> communication, IPersistentCollection<IGpsDataEx> source) {
            this.sourceCollection = source;
            this.communication = communication;
        }

        public virtual bool Synchronize(CancellationToken token) {
            var result = false;
            try {
                while (!token.IsCancellationRequested) {
                    var gpsPackages = new List<IGpsDataEx>(20);
                    Exception throwException = null;
                    // Starts true so a timeout before the send completes leaves the batch marked
                    // for re-adding. It is cleared once the delegate returns, whether the delegate
                    // returned true or false.
                    var notRepeatItems = true;

                    try {
                        for (int i = 0; i < 20; i++) {
                            IGpsDataEx gpsX;
                            if (!this.sourceCollection.TryTake(out gpsX)) {
                                break;
                            }

                            gpsPackages.Add(gpsX);
                        }

                        // An empty take means the collection is drained. For example, 45 records
                        // go out as batches of 20, 20 and 5, and the fourth pass ends the loop
                        // here.
                        if (!gpsPackages.Any()) {
                            break;
                        }

                        result = true;
                        log.DebugFormat("Records to transfer: {0}", gpsPackages.Count);
                        if (this.communication(gpsPackages, token)) {
                            log.DebugFormat("Transfer of database content ended.");
                        }
                        else {
                            log.DebugFormat("Transfer of database finsh with error.");
                        }

                        notRepeatItems = false;
                    }
                    catch (TimeoutException e) {
                        throwException = e;
                    }
                    catch (Exception e) {
                        throwException = e;
                        // Non-timeout failures clear the flag, so the taken records are not
                        // returned to the collection.
                        notRepeatItems = false;
                    }

                    if (notRepeatItems) {
                        foreach (var item in gpsPackages) {
                            this.sourceCollection.TryAdd(item);
                        }
                    }

                    if (throwException != null) {
                        log.Error(throwException);
                        throw throwException;
                    }
                }
            }
            finally {
                if (result) {
                    this.sourceCollection.SaveAll();
                }
            }

            // Normal completion returns false regardless of how many batches were sent.
            return false;
        }
    }
}
