/*
 * Drives synchronization of locally stored records with the communication service and cloud file
 * storage. StartAsync builds the job list: a session job that interleaves station, tour, message
 * status, vehicle message, file upload and generic status jobs by timestamp, then separate file
 * download, driving period and GPS jobs. LaunchSynchJobsAsync first refreshes the cloud connection
 * string from the current vehicle session and clears both poor-quality flags. It then runs the
 * jobs in turn and sums the records they report. File transfers go through SynchronizeFileAsync
 * and the DownloadAsync overloads, which update file state and save the file set.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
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
    class DataSynchronizer : StartableTaskBase, IDataSynchronizer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DataSynchronizer));

        private readonly ICommunicationService communication;
        private readonly IDatabase database;
        private readonly GenericStatusSynchronizer genericStatusSynchronizer;
        private readonly CloudFileStorage cloudStorage;
        /// <summary>
        /// Filled by StartAsync; until then it is empty, so LaunchSynchJobsAsync sends nothing and
        /// returns 0.
        /// </summary>
        private readonly List<ISynchronizationJob> synchronizationJobs = new List<ISynchronizationJob>();

        public DataSynchronizer(ICommunicationService communication, CloudFileStorage cloudStorage, IDatabase database, GenericStatusSynchronizer genericStatusSynchronizer)
        {
            this.communication = communication;
            this.cloudStorage = cloudStorage;
            this.database = database;
            this.genericStatusSynchronizer = genericStatusSynchronizer;
        }

        public override Task StartAsync()
        {
            var sessionSynchronizer = new SessionSynchronizer(communication);
            // Each session job pairs a send delegate with a database set, a log tag and a filter
            // over that set; the session synchronizer sends one record at a time from whichever
            // job has the earliest next timestamp.
            sessionSynchronizer.Jobs.Add(new InternetSynchronization<IStationStatusEx>(communication.SendStationStatusAsync, database.StationSet, "StationStatus", s => !s.Sent));
            sessionSynchronizer.Jobs.Add(new InternetSynchronization<ITourStatusEx>(communication.SendTourStatusAsync, database.TourSet, "TourStatus", t => !t.Sent));
            sessionSynchronizer.Jobs.Add(new InternetSynchronization<IMessageStatusEx>(communication.SendMessageStatusAsync, database.MessageStatusSet, "MessageStatus", m => !m.Sent));
            sessionSynchronizer.Jobs.Add(new InternetSynchronization<IVehicleMessageEx>(SynchronizeMessageAsync, database.VehicleMessageSet, "VehicleMessage", v => !v.Sent));
            // Upload candidates are unsent files that are either newly created, so they still need
            // registering with the service, or waiting for upload.
            sessionSynchronizer.Jobs.Add(new DictionarySynchronization<IFileEx, Guid>(SynchronizeFileAsync, database.FileSet, "UploadFile",
                f => !f.Sent && (f.Transmitted == TransmissionStatus.Created || f.Transmitted == TransmissionStatus.UploadPending)));
            sessionSynchronizer.Jobs.Add(genericStatusSynchronizer);

            // Cleared first so that a repeated StartAsync replaces the jobs instead of appending a
            // second copy of each.
            synchronizationJobs.Clear();
            synchronizationJobs.Add(sessionSynchronizer);
            // Downloads run as a separate job after the session job, and this filter does not
            // check Sent; SynchronizeFileAsync downloads only files with auto-sync enabled.
            synchronizationJobs.Add(new DictionarySynchronization<IFileEx, Guid>(SynchronizeFileAsync, database.FileSet, "DownloadFile", f => f.Transmitted == TransmissionStatus.DownloadPending));
            synchronizationJobs.Add(new InternetSynchronization<IDrivingPeriodEx>(communication.SendDrivingPeriodAsync, database.DrivingPeriodSet, "IDrivingPeriod", d => !d.Sent));
            synchronizationJobs.Add(new GpsSynchronization(communication.SendGpsDataAsync, database.GpsDataSet));
            return Task.CompletedTask;
        }

        public override void Halt()
        {
        }

        public bool AnyFileToSync()
        {
            // && binds tighter than ||, so a file counts when it is auto-sync enabled and download
            // pending, or when it is upload pending with a non-blank external URL; for example, an
            // upload-pending file with a URL counts even with auto-sync disabled.
            return database.FileSet.Values.Any(f =>
                f.IsAutoSyncEnabled && f.Transmitted == TransmissionStatus.DownloadPending
                || f.Transmitted == TransmissionStatus.UploadPending && !string.IsNullOrWhiteSpace(f.ExternalUrl));
        }

        public async Task<int> LaunchSynchJobsAsync(CancellationToken token)
        {
            // Refreshed on every launch so that transfers use the connection string of the current
            // session's company.
            UpdateConnectionString();
            int recordSent = 0;
            // Both flags are reset for each launch; failed file attempts set the communication
            // flag and the storage flag is merged in afterwards, so the logged value reflects only
            // this launch.
            communication.PoorQuality = false;
            cloudStorage.PoorQuality = false;
            foreach (var job in synchronizationJobs)
            {
                // Jobs run one after another in list order, so the session job finishes before
                // downloads, driving periods and GPS data are sent.
                recordSent += await job.SynchronizeAsync(token);
            }

            communication.PoorQuality |= cloudStorage.PoorQuality;
            log.Debug($"LaunchSynchJobs recordSent:{recordSent} PoorQuality:{communication.PoorQuality}");
            return recordSent;
        }

        public async Task<bool> DownloadAsync(IFile file, CancellationToken token)
        {
            if (file == null)
                return false;

            // A plain IFile is resolved to the stored IFileEx by Guid; if none is found, fileEx
            // stays null and the overload below returns false.
            var fileEx = file as IFileEx;
            if (fileEx == null)
                database.FileSet.TryGetValue(file.Guid, out fileEx);

            bool result = await DownloadAsync(fileEx, token);
            if (result)
            {
                // Copies the downloaded state back onto the caller's object, which may be a
                // different instance from the stored one.
                file.Length = fileEx.Length;
                file.Checksum = fileEx.Checksum;
                file.Transmitted = fileEx.Transmitted;
            }

            // Saves whether or not the download succeeded.
            await database.SaveAsync();
            return result;
        }

        public async Task<bool> DownloadAsync(IFileEx file, CancellationToken token)
        {
            if (file == null)
                return false;

            UpdateConnectionString();
            bool result = false;
            // Files in any other state return false without contacting cloud storage.
            if (file.Transmitted == TransmissionStatus.DownloadPending)
            {
                result = await cloudStorage.DownloadFileAsync(file, token);
                if (result)
                {
                    log.Debug($"Downloaded {file}");
                    await database.FileSet.SaveAsync();
                }
                else
                {
                    log.Error($"Download of {file} failed!");
                }
            }

            return result;
        }

        private async Task<bool> SynchronizeFileAsync(IFileEx file, CancellationToken token)
        {
            log.Debug($"Try synchronizing file {file}");
            // Files that storage says can be ignored return true before any network call.
            if (cloudStorage.CanFileBeIgnored(file))
                return true;

            // A newly created file is registered with the service first; the result of that call
            // is not checked.
            if (file.Transmitted == TransmissionStatus.Created)
                await communication.AddFileAsync(file, token);

            // Without an external URL or a connection string no transfer can happen, so the result
            // depends only on whether the file can be ignored, checked again after registration.
            if (string.IsNullOrWhiteSpace(file.ExternalUrl) || string.IsNullOrWhiteSpace(cloudStorage.ConnectionString))
                return cloudStorage.CanFileBeIgnored(file);

            // Makes up to three attempts; a failed or throwing attempt marks the connection as
            // poor quality before the next try, and cancellation stops further attempts.
            for (int retry = 3; retry > 0 && !token.IsCancellationRequested; retry--)
            {
                try
                {
                    if (file.Transmitted == TransmissionStatus.UploadPending)
                    {
                        var uploadResult = await cloudStorage.UploadFileAsync(file, token);
                        // An ignored upload sets Sent so the upload filter stops selecting the
                        // file, and it is saved here, yet the method returns false.
                        if (uploadResult == UploadFileResult.Ignored)
                        {
                            log.Debug($"Ignored {file}");
                            file.Sent = true;
                            await database.FileSet.SaveAsync();
                            return false;
                        }

                        // Success needs both the storage upload and the service acknowledgement;
                        // if either fails, another attempt follows.
                        bool success = uploadResult == UploadFileResult.Success;
                        if (success)
                            success = await communication.UploadFileFinishedAsync(file, token);

                        if (success)
                        {
                            log.Debug($"Synced {file}");
                            // Set in memory only; this path does not save the file set.
                            file.Transmitted = TransmissionStatus.Completed;
                            return true;
                        }
                    }
                    else
                    {
                        // Any state other than UploadPending is handled as a download and returned
                        // directly without retry; when auto-sync is disabled the result is false
                        // and nothing is downloaded.
                        return file.IsAutoSyncEnabled && await DownloadAsync(file, token);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }

                communication.PoorQuality = true;
            }

            return false;
        }

        private async Task<bool> SynchronizeMessageAsync(IVehicleMessageEx message, CancellationToken token)
        {
            bool result = await communication.SendMessageAsync(message, token);
            string checklistStoragePath = message.ChecklistStoragePath;
            // The linked checklist storage is marked sent only after the message itself was sent;
            // a blank path or a missing storage leaves it unchanged.
            if (result && !string.IsNullOrWhiteSpace(checklistStoragePath))
            {
                var checklistStorage = database.GetChecklistStorage(checklistStoragePath);
                if (checklistStorage != null)
                {
                    checklistStorage.Sent = true;
                    await checklistStorage.SaveAsync();
                }
            }

            return result;
        }

        private void UpdateConnectionString()
        {
            // With no vehicle session the connection string becomes null, which makes
            // SynchronizeFileAsync skip transfers.
            cloudStorage.ConnectionString = database.VehicleSession?.Vehicle.Company.ConnectionString;
        }

        /// <summary>
        /// Runs the ordered jobs as one session: each round sends from the eligible job with the
        /// earliest next timestamp, and the service recalculates the session once when anything was
        /// sent.
        /// </summary>
        private class SessionSynchronizer : ISynchronizationJob
        {
            private readonly ICommunicationService communication;

            public List<IOrderedSynchronizationJob> Jobs { get; } = new List<IOrderedSynchronizationJob>();

            public SessionSynchronizer(ICommunicationService communication)
            {
                this.communication = communication;
            }

            public async Task<int> SynchronizeAsync(CancellationToken token)
            {
                int recordSent = 0;
                IOrderedSynchronizationJob currentJob;
                // Because recordSent is cumulative, the loop ends if the first round sends
                // nothing; after any send it continues until no job can sync or cancellation is
                // requested.
                do
                {
                    log.Trace("Synchronizing");
                    // The default comparer sorts null timestamps first, so a job with no timestamp
                    // is picked before jobs with dated ones.
                    currentJob = Jobs.Where(j => j.CanSync).OrderBy(j => j.GetNextTimestamp()).FirstOrDefault();
                    if (currentJob != null)
                        recordSent += await currentJob.SynchronizeNextAsync(token);
                } while (currentJob != null && recordSent > 0 && !token.IsCancellationRequested);

                if (recordSent > 0 && !token.IsCancellationRequested)
                    await communication.RecalculateSessionAsync(token);

                return recordSent;
            }
        }
    }
}
