/*
 * Moves persisted generic status records through a cycle: send, resend while unconfirmed, then
 * acknowledge once the server lists them. StartAsync binds the collection from the database. It
 * must run before CanSync, GetNextTimestamp, SynchronizeNextAsync or UpdateNewSessionAsync,
 * because they all read that field. SynchronizeNextAsync handles one record per call, oldest
 * first, and saves the collection only when that record was sent. UpdateNewSessionAsync takes the
 * server's list of statuses to acknowledge from a new session, marks matching records for
 * acknowledgement, replays still-open records onto the session and then purges failed or old
 * records.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal class GenericStatusSynchronizer : StartableTaskBase, IOrderedSynchronizationJob
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GenericStatusSynchronizer));

        /// <summary>
        /// A record can stay in SentTransfer without server confirmation for longer than this.
        /// After that, SynchronizeGenericStatusAsync sends it again.
        /// </summary>
        private static readonly TimeSpan repeatSend = TimeSpan.FromMinutes(60);

        private readonly ICommunicationService communication;

        private readonly IDatabase database;

        /// <summary>
        /// Assigned only in StartAsync and null before it.
        /// </summary>
        private IJsonCollection<GenericStatusBase, string> sourceCollection;

        public GenericStatusSynchronizer(ICommunicationService communication, IDatabase database)
        {
            this.communication = communication;
            this.database = database;
        }

        public bool CanSync => sourceCollection.Values.Where(e => !e.Sent).Any();

        public DateTimeOffset? GetNextTimestamp()
        {
            // Null when every record is sent. Otherwise it is the earliest Timestamp among unsent
            // records.
            return sourceCollection.Values.Where(e => !e.Sent).OrderBy(e => e.Timestamp).FirstOrDefault()?.Timestamp;
        }

        public virtual async Task<int> SynchronizeNextAsync(CancellationToken token)
        {
            int res = 0;

            try
            {
                // Takes the oldest unsent record that has left the Created state. Created records
                // are still applied to sessions but are not sent from here.
                GenericStatusBase status = sourceCollection.Values.Where(e => !e.Sent && e.TransferStatus != StatusState.Created).OrderBy(e => e.Timestamp).FirstOrDefault();

                if (status != null && await SynchronizeGenericStatusAsync(status, token))
                {
                    res++;
                }
            }
            finally
            {
                // Returns 1 or 0. The save runs only when the record was sent successfully,
                // because SynchronizeGenericStatusAsync reports any failure as false.
                if (res > 0)
                {
                    await sourceCollection.SaveAsync();
                }
            }

            return res;
        }

        public async Task UpdateNewSessionAsync(IVehicleSession session)
        {
            // Acknowledgements are applied first, so records moved to SentToAcknowledge drop out
            // of UpdateSessionByStatus. Cleaning runs last, over the updated states.
            await UpdateStatusAsync(session.Vehicle.StatusToAcknowledge);
            UpdateSessionByStatus(session);
            await CleanAsync();
        }

        public override Task StartAsync()
        {
            sourceCollection = database.GenericStatuses;
            return Task.CompletedTask;
        }

        public override void Halt()
        {
        }

        private async Task<bool> SynchronizeGenericStatusAsync(GenericStatusBase status, CancellationToken token)
        {
            try
            {
                bool ret = false;

                // Only one branch runs per call. Example: a SentTransfer record last sent at 10:00
                // is resent only after 11:00. Before then no branch matches, ret stays false and
                // nothing is saved.
                if (status.TransferStatus == StatusState.CreateToSend)
                {
                    log.Debug($"SynchronizeGenericStatus send status {status}");
                    // Stamped before the send. If the send fails, the state stays CreateToSend and
                    // the next attempt stamps it again.
                    status.SentTime = DateTimeOffset.Now;
                    ret = await communication.SendStatusAsync(status.GetType().Name, sourceCollection.GetJson<GenericStatusBase>(status), status.Latitude, status.Longitude, token);
                    if (ret)
                    {
                        status.TransferStatus = StatusState.SentTransfer;
                    }
                }
                else if ((status.TransferStatus == StatusState.SentTransfer) && (DateTimeOffset.Now - status.SentTime > repeatSend))
                {
                    log.Warn($"SynchronizeGenericStatus resend status {status}");
                    ret = await communication.SendStatusAsync(status.GetType().Name, sourceCollection.GetJson<GenericStatusBase>(status), status.Latitude, status.Longitude, token);
                    if (ret)
                    {
                        status.SentTime = DateTimeOffset.Now;
                    }
                }
                else if (status.TransferStatus == StatusState.SentToAcknowledge)
                {
                    log.Warn($"SynchronizeGenericStatus acknowledge status {status}");
                    // The acknowledgement goes out under the AcknowledgeStatus type name with its
                    // own JSON, not as the original record.
                    AcknowledgeStatus acknowledge = new AcknowledgeStatus(status);
                    ret = await communication.SendStatusAsync(nameof(AcknowledgeStatus), sourceCollection.GetJson<AcknowledgeStatus>(acknowledge), status.Latitude, status.Longitude, token);
                    if (ret)
                    {
                        // Delete makes the record removable once the server stops listing it
                        // (UpdateStatusAsync), or 30 days after SentTime (CleanAsync).
                        status.TransferStatus = StatusState.Delete;
                    }
                }

                // After any successful send of a checklist status, including a resend or an
                // acknowledgement, the linked checklist storage is marked Sent and saved. This
                // happens only when a storage exists for its path.
                if (ret && status is XmlChecklistStatus checklistStatus)
                {
                    string path = checklistStatus.ChecklistStoragePath;
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        IChecklistStorage checklistBase = this.database.GetChecklistStorage(path);
                        if (checklistBase != null)
                        {
                            checklistBase.Sent = true;
                            await ((IInTouchStorage)checklistBase).SaveAsync();
                        }
                    }
                }

                if (ret)
                {
                    // Once Sent is true the status leaves CanSync, GetNextTimestamp and
                    // SynchronizeNextAsync until the server lists it for acknowledgement.
                    status.Sent = true;
                }

                return ret;
            }
            catch (Exception exception)
            {
                // Every exception is logged and reported as false, so the caller neither counts
                // nor saves this record.
                log.Error(exception);
                return false;
            }
        }

        private void UpdateSessionByStatus(IVehicleSession session)
        {
            // Only open records are replayed onto the new session: Created, CreateToSend and
            // SentTransfer. They are replayed in Timestamp order.
            foreach (GenericStatusBase status in sourceCollection.Values.Where(s => s.TransferStatus == StatusState.Created || s.TransferStatus == StatusState.CreateToSend || s.TransferStatus == StatusState.SentTransfer).OrderBy(s => s.Timestamp))
            {
                log.Debug($"UpdateSessionByStatus {status}");
                status.Update(session);
            }
        }

        private async Task UpdateStatusAsync(IEnumerable<IGenericStatus> toAcknowledge)
        {
            // A null list changes nothing. The Delete cleanup below is skipped too.
            if (toAcknowledge == null)
            {
                return;
            }

            bool save = false;
            // ToDictionary throws if the server lists the same StatusId twice.
            Dictionary<string, IGenericStatus> toAcknowledgeDict = toAcknowledge.ToDictionary(s => s.StatusId, s => s);

            foreach (IGenericStatus status in toAcknowledgeDict.Values)
            {
                log.Debug($"Status Id:{status.StatusId} Transfer:{status.TransferStatus}");
                if (sourceCollection.TryGetValue(status.StatusId, out GenericStatusBase tmp))
                {
                    // Only a record awaiting confirmation advances. An unexpected incoming state
                    // is logged as an error, but the record still moves to SentToAcknowledge.
                    if (tmp.TransferStatus == StatusState.SentTransfer)
                    {
                        if (status.TransferStatus != StatusState.ReceivedServer)
                        {
                            log.Error($"Status at device Sent unexpected incoming transfer status. {status.StatusId} {status.TransferStatus}");
                        }

                        log.Debug($"Status at device ToAcknowledge {tmp.StatusId} {tmp.TransferStatus}");
                        tmp.TransferStatus = StatusState.SentToAcknowledge;
                        // Pending again, so the acknowledgement goes out on the next pass.
                        tmp.Sent = false;
                        save = true;
                    }
                    else
                    {
                        log.Warn($"Status Id:{status.StatusId} Transfer:{status.TransferStatus}");
                    }
                }
                else
                {
                    log.Warn($"Status at device not found {status.StatusId} {status.TransferStatus}");
                }
            }

            // A Delete record is kept while the server still lists it and removed once the
            // server's list no longer contains its id. The list is copied first because Remove
            // changes the collection being enumerated.
            List<GenericStatusBase> tmpList = sourceCollection.Values.Where(s => s.TransferStatus == StatusState.Delete).ToList();
            foreach (GenericStatusBase status in tmpList)
            {
                if (!toAcknowledgeDict.ContainsKey(status.StatusId))
                {
                    log.Debug($"Status at device to delete {status.StatusId} {status.TransferStatus}");
                    sourceCollection.Remove(status.StatusId);
                    save = true;
                }
            }

            if (save)
            {
                await sourceCollection.SaveAsync();
            }
        }

        private async Task CleanAsync()
        {
            bool save = false;
            // Cutoff for the age-based purge below: records whose SentTime is more than 30 days
            // before now.
            DateTimeOffset deleteTimeOffset = DateTimeOffset.Now.AddDays(-30);

            // TransferError records go regardless of age. Delete and SentToAcknowledge records go
            // only when SentTime is older than the cutoff. For example, a record acknowledged 31
            // days ago is removed, but one acknowledged 29 days ago is kept.
            List<GenericStatusBase> tmpList = sourceCollection.Values.Where(
                s => s.TransferStatus == StatusState.TransferError || ((s.TransferStatus == StatusState.Delete || s.TransferStatus == StatusState.SentToAcknowledge) && s.SentTime < deleteTimeOffset)).ToList();
            foreach (GenericStatusBase status in tmpList)
            {
                log.Debug($"Clean status removed {status}");
                sourceCollection.Remove(status.StatusId);
                save = true;
            }

            if (save)
            {
                await sourceCollection.SaveAsync();
            }
        }
    }
}
