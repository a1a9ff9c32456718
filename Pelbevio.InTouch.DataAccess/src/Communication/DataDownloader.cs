/*
 * Keeps the locally stored vehicle session in step with the server by polling its modification
 * counter and downloading the whole session when the counter differs or is -1. A download runs the
 * generic status merge, file synchronization and database update in that order. It then queues
 * Arrived or Received status records for the messages and tours the device now holds. The counter
 * lives in memory only, so ForceDownload can reset it to make the next check fetch. StartAsync
 * only re-synchronises files for a session already in the database.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal class DataDownloader : StartableTaskBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DataDownloader));

        private readonly ICommunicationService communication;
        private readonly IDataAccessContext dataAccessContext;
        private readonly IDatabase database;
        private readonly GenericStatusSynchronizer genericStatusSynchronizer;
        private readonly FileSynchronizer fileSynchronizer;
        private readonly IGps gpsProvider;

        /// <summary>
        /// Last counter seen; it starts at 0 and is -1 after ForceDownload. Written and read by
        /// different methods, and marked volatile so each read sees the latest write.
        /// </summary>
        private volatile int modificationCounter = 0;

        public DataDownloader(FileSynchronizer fileSynchronizer, ICommunicationService communication, IDataAccessContext dataAccessContext, IDatabase database, GenericStatusSynchronizer genericStatusSynchronizer, IGps gpsProvider)
        {
            this.fileSynchronizer = fileSynchronizer;
            this.communication = communication;
            this.dataAccessContext = dataAccessContext;
            this.database = database;
            this.genericStatusSynchronizer = genericStatusSynchronizer;
            this.gpsProvider = gpsProvider;
        }

        /// <summary>
        /// Interval for the data synchronization.
        /// </summary>
        public TimeSpan SynchronizationInterval { get; private set; }

        /// <summary>
        /// Works from the stored session only; nothing is fetched from the server here, and with no
        /// stored session the method does nothing.
        /// </summary>
        public override async Task StartAsync()
        {
            var session = this.database.VehicleSession;

            if (session != null)
            {
                log.Debug($"DataSynchronization offline data read SessionId:{session.SessionId} DateLogin:{session.DateLogin}");

                await this.fileSynchronizer.SynchroniseFilesAsync(session, this.database.FileSet);

                await this.database.UpdateSessionAsync(session);
            }
        }

        public override void Halt()
        {
        }

        public void ForceDownload()
        {
            log.Debug($"ForceDownload {modificationCounter}");
            // The next CheckNewDataAsync always downloads: a server value other than -1 differs
            // from -1, and a server value of -1 forces a download on its own.
            modificationCounter = -1;
        }

        /// <summary>
        /// Clear the store.
        /// </summary>
        public bool ClearData()
        {
            // Read before ClearSession, so the result tells whether a session existed.
            var hadSession = !string.IsNullOrWhiteSpace(this.dataAccessContext.SessionId);
            log.Debug("ClearData " + this.dataAccessContext.SessionId);
            this.database.ClearSession();
            return hadSession;
        }

        public async Task<bool> CheckNewDataAsync()
        {
            var newModificationCounter = await communication.GetModificationCounterAsync(CancellationToken.None);
            log.Debug($"new:{newModificationCounter} current:{modificationCounter} ");
            // For example, with 42 stored, a server answer of 42 returns false, while 43 or -1
            // starts a download.
            if (newModificationCounter == -1 || newModificationCounter != modificationCounter)
            {
                log.Debug($"CheckNewData GetNewTours newCounter:{newModificationCounter}");
                var session = await communication.GetSessionAsync(dataAccessContext.SessionId, newModificationCounter, CancellationToken.None);
                if (session != null)
                {
                    await DataSynchronizationUpdateContextAsync(session);
                    // ParseSession stamped the vehicle with newModificationCounter, so this stores
                    // the counter just requested, with null becoming 0. It is set only after
                    // synchronization completes, so if a step throws, the old counter stays and
                    // the next check downloads again.
                    modificationCounter = session.Vehicle.ModificationCounter ?? 0;

                    communication.SetWebServiceUrl(session.Vehicle.Company.AlternativeRestClientUrl);

                    // SynchronizationInterval stays TimeSpan.Zero until the first successful
                    // download.
                    this.SynchronizationInterval = session.Vehicle.Configuration.DataTransportTimeSpan;
                    return true;
                }
                else
                {
                    // A changed counter with no session is raised as an exception rather than
                    // returning false, and the stored counter is left unchanged.
                    throw new System.Exception("No data");
                }
            }
            return false;
        }

        private async Task DataSynchronizationUpdateContextAsync(IVehicleSession session)
        {
            log.Trace("++Update downloaded data");

            // These steps run one after another; if one throws, the later steps and the counter
            // update in CheckNewDataAsync are skipped.
            await genericStatusSynchronizer.UpdateNewSessionAsync(session);

            await this.fileSynchronizer.SynchroniseFilesAsync(session, this.database.FileSet);

            await this.database.UpdateSessionAsync(session);

            await AddArrivedStatusAsync(session);

            log.Trace("--Update downloaded data");
        }

        private async Task AddArrivedStatusAsync(IVehicleSession session)
        {
            // A single position reading is shared by all message status records of this pass.
            var gps = gpsProvider.Position.ToTuple();
            foreach (var msg in session.Vehicle.Messages)
            {
                // Messages not yet acknowledged as arrived get a queued Arrived status. They are
                // also set to Arrived in memory, so a later pass does not queue them again. A read
                // message (the driver's own Read, replayed by the merge or held by the server) has arrived.
                if (msg.Status == MessageStatus.InProgress || msg.Status == MessageStatus.Unread)
                {
                    // We are offline and need to mark the message Arrived ourselves
                    log.Debug($"Message mark as arrived guid:{msg.Guid} status:{msg.Status}");
                    var newMsg = this.database.MessageStatusSet.Create(gps);
                    newMsg.Guid = msg.Guid;
                    newMsg.Status = MessageStatus.Arrived;
                    newMsg.Timestamp = DateTimeOffset.Now;
                    newMsg.Acknowledgment = false;
                    await this.database.MessageStatusSet.AddAsync(newMsg);
                    // Setting the in-memory status to Arrived stops this message object from
                    // matching the condition again.
                    msg.Status = MessageStatus.Arrived;
                }
            }

            foreach (var tour in session.Vehicle.Tours)
            {
                if (tour.Status == TourStatus.Confirmed || tour.Status == TourStatus.Read || tour.Status == TourStatus.InProgress || tour.Status == TourStatus.Paused)
                {
                    // Mark the tour Arrived if user activation
                    var tourStatus = tour.Changed ? TourStatus.Arrived : TourStatus.Received;
                    await this.AddTourStatusToTourSetAsync(tour, tourStatus);
                    tour.Status = tourStatus;
                }
                else if (tour.Status == TourStatus.Loaded)
                {
                    // Loaded becomes Published in memory only; no status record is queued.
                    tour.Status = TourStatus.Published;
                }

                // A tour handled by the first branch no longer has status Cleared, so this catches
                // only tours that came in already Cleared. Clearing NeedsConfirmation keeps the
                // same tour from being queued again.
                if (tour.Changed && tour.Status == TourStatus.Cleared && tour.NeedsConfirmation)
                {
                    await this.AddTourStatusToTourSetAsync(tour, TourStatus.Arrived);
                    tour.NeedsConfirmation = false;
                }
            }
        }

        private Task AddTourStatusToTourSetAsync(ITour tour, TourStatus tourStatus)
        {
            // We are offline and need to mark the tour Arrived ourselves
            log.Debug($"Tour mark as arrived tourid:{tour.Id} Current:{tour.Status}");
            // Each tour record reads the position again, unlike the single reading used for all
            // messages.
            var gps = gpsProvider.Position.ToTuple();
            var newTour = this.database.TourSet.Create(gps);
            newTour.Status = tourStatus;
            newTour.TourId = tour.Id;
            newTour.Timestamp = DateTimeOffset.Now;
            newTour.Acknowledgment = false;
            // The add task is returned without awaiting it; both callers await it before changing
            // the tour's status.
            return this.database.TourSet.AddAsync(newTour);
        }
    }
}
