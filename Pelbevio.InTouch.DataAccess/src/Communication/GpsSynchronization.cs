/*
 * Drains a persistent GPS collection to the server in batches of up to 20 records through the
 * supplied delegate. It repeats until the collection is empty, a send reports failure, an
 * exception occurs or the token is cancelled. Records are taken out before the send and put back
 * when the delegate returns false, times out or is cancelled, so they can be sent later. The
 * collection is saved in finally whenever any record was taken. The returned count covers taken
 * records, including any that were put back.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal class GpsSynchronization : ISynchronizationJob
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GpsSynchronization));

        private readonly IPersistentCollection<IGpsDataEx> sourceCollection;

        private readonly Func<IEnumerable<IGpsDataEx>, CancellationToken, Task<bool>> communication;

        public GpsSynchronization(Func<IEnumerable<IGpsDataEx>, CancellationToken, Task<bool>> communication, IPersistentCollection<IGpsDataEx> source)
        {
            this.sourceCollection = source;
            this.communication = communication;
        }

        public virtual async Task<int> SynchronizeAsync(CancellationToken token)
        {
            int res = 0;
            bool save = false;

            try
            {
                // Cancellation is checked only between batches. A batch already in flight relies
                // on the delegate honouring the token.
                while (!token.IsCancellationRequested)
                {
                    List<IGpsDataEx> elems = new List<IGpsDataEx>(20);
                    Exception exception = null;
                    bool add = true;

                    try
                    {
                        for (int i = 0; i < 20; i++)
                        {
                            if (!sourceCollection.TryTake(out IGpsDataEx gps))
                            {
                                break;
                            }

                            elems.Add(gps);
                            // Counts records taken, not records confirmed. A failed batch of 20
                            // still adds 20.
                            res++;
                        }

                        if (!elems.Any())
                        {
                            break;
                        }
                        else
                        {
                            save = true;
                        }

                        log.Debug($"Records to transfer: {elems.Count}");
                        // A false result puts those records back and ends the loop.
                        bool result = await communication(elems, token);

                        log.Debug(result ? "Transfer of database content ended." : "Transfer of database finished with error.");

                        // A false result keeps the batch for re-adding. A true result leaves it
                        // removed.
                        add = !result;
                    }
                    catch (Exception exc) when (exc is TimeoutException || exc is OperationCanceledException)
                    {
                        // A timeout or cancellation keeps add set, so the batch goes back into the
                        // collection.
                        exception = exc;    // we will rethrow this exception later
                    }
                    catch (Exception exc)
                    {
                        // Other exceptions drop the batch: its records are not re-added. The
                        // exception is still rethrown, and the removals are saved in finally.
                        exception = exc;    // we will rethrow this exception later
                        add = false;
                    }

                    if (add)
                    {
                        foreach (IGpsDataEx gpsData in elems)
                        {
                            sourceCollection.TryAdd(gpsData);
                        }

                        // A batch put back after a false result ends the loop quietly. After a
                        // timeout or cancellation, the loop falls through to the rethrow instead.
                        if (exception == null)
                        {
                            break;
                        }
                    }

                    if (exception != null)
                    {
                        log.Error(exception);
                        throw exception;
                    }

                    exception = null;
                }
            }
            finally
            {
                // The save runs even when an exception is rethrown, so taken and dropped records
                // stay removed on disk.
                if (save)
                {
                    await sourceCollection.SaveAsync();
                }
            }

            return res;
        }
    }
}
