/*
 * Keeps the vehicle's local database and files in step with the server on a repeating alarm timer.
 * Each wakeup goes from TimerCallback to TimerCallbackInner to DoSynch, which runs the upload
 * jobs, asks the server for its modification counter and fetches a new vehicle session when that
 * counter has changed. SynchroniseFiles then reconciles the session's file list with the local
 * file set. Several pieces of state carry over between rounds: modificationCounter, PoorQuality
 * (which decides whether jobs run before or after the fetch) and the notified event, through which
 * callers and push messages ask for an extra pass. The timer reschedules itself only after
 * StartDataSynchronization has been called, and LogOut and Dispose stop that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.DataAccess.Objects;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal class DataSynchronization : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DataSynchronization));
        /// <summary>
        /// Name under which the alarm provider knows the synchronization timer; every create,
        /// start, wake-lock and release call in this class uses it.
        /// </summary>
        private const string TimerTag = "DataSynchronizationTimer";
        private readonly IAlarmProvider alarmProvider;
        private readonly InternetCommunication communication;
        private readonly InTouchFileStorage cloudStorage;
        private readonly IDatabase database;
        private readonly IStorageCleaner reportStorageCleaner;
        private readonly IFileStorage fileStorage;
        private readonly IPushNotificationManager pushNotificationManager;
        /// <summary>
        /// LaunchSynchJobs runs these jobs in list order; a background task started from the
        /// constructor fills the list.
        /// </summary>
        private readonly List<ISynchronizationJob> synchronizationJobs = new List<ISynchronizationJob>();
        /// <summary>
        /// Time the last timer pass ended, or when synchronization was started; the
        /// SynchronizationInterval setter derives its restart delay from it.
        /// </summary>
        private DateTimeOffset lastSynch;
        /// <summary>
        /// Set only by StartDataSynchronization; while false, a finished pass does not reschedule
        /// the timer and triggers do not restart it.
        /// </summary>
        private bool synchStarted;
        private TimeSpan period = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Last server modification counter applied locally; -1 means unknown, which makes the next
        /// DoSynch fetch a session whatever counter the server returns.
        /// </summary>
        private int modificationCounter;
        /// <summary>
        /// Set by TriggerDataSynchronization and reset at the start of each pass in TimerCallback;
        /// finding it set again after a pass makes TimerCallback run another pass.
        /// </summary>
        private readonly EventWaitHandle notified = new ManualResetEvent(false);

        /// <summary>
        ///     Initializes a new instance of the <see cref="DataSynchronization"/> class.
        /// </summary>
        public DataSynchronization(InternetCommunication communication, IMobileServiceProvider serviceProvider, IPushNotificationManager pushNotificationManager)
        {
            this.communication = communication;
            this.pushNotificationManager = pushNotificationManager;

            // Each service is fetched by type with an as-cast, so a service that is not registered
            // leaves its field null.
            this.reportStorageCleaner = serviceProvider.GetService(typeof(IStorageCleaner)) as IStorageCleaner;
            this.database = serviceProvider.GetService(typeof(IDatabase)) as IDatabase;
            this.alarmProvider = serviceProvider.GetService(typeof(IAlarmProvider)) as IAlarmProvider;
            this.fileStorage = serviceProvider.GetService(typeof(IFileStorage)) as IFileStorage;
            this.cloudStorage = new InTouchFileStorage(serviceProvider.GetService(typeof(IApplicationInfoProvider)) as IApplicationInfoProvider);
            // Starting in poor-quality mode makes the first DoSynch fetch server data before it
            // runs the upload jobs.
            this.PoorQuality = true;

            if (this.pushNotificationManager != null)
            {
                this.pushNotificationManager.TokenChanged += this.PushNotificationManagerTokenChanged;
                this.pushNotificationManager.MessageReceived += this.PushNotificationManagerMessageReceived;
            }

            // A session stored from an earlier login is restored before the first timer run: the
            // web service URL is set from the stored company, local files are reconciled against
            // the stored session and push notifications are reconnected.
            var session = this.database?.VehicleSession;
            if (session != null)
            {
                log.DebugFormat("DataSynchronization offline data read SessionId:{0} DateLogin:{1}", session.SessionId, session.DateLogin);
                communication.SetWebServiceUrl(session.Vehicle.Company.CompanyId, session.Vehicle.Company.AlternativeClientUrl);

                this.SynchroniseFiles(session);
                this.database.UpdateSession(session);
                var pns = session.PushNotification;
                if (pns != null)
                {
                    this.pushNotificationManager?.SetSession(session.SessionId, pns.ApplicationId, pns.ApiKey, pns.DatabaseUrl, pns.SenderId);
                }
            }

            // Registers TimerCallback under TimerTag with an eight-minute value;
            // StartDataSynchronization and TriggerDataSynchronization later restart this same
            // timer.
            this.alarmProvider?.CreateTimer(this.TimerCallback, TimerTag, null, TimeSpan.FromMinutes(8)); // Wait for next wakeup
            // Each InternetSynchronization job and the GPS job sends records from one database set
            // through the matching communication call. The two file jobs both work on FileSet, the
            // first through communication.AddFile and the second through SynchronizeFile, ordered
            // by FileOrderSelector.
            Action init = () =>
                {
                    this.synchronizationJobs.Add(new InternetSynchronization<IStationStatusEx>(communication.SendStationStatus, this.database.StationSet, "StationStatus"));
                    this.synchronizationJobs.Add(new InternetSynchronization<ITourStatusEx>(communication.SendTourStatus, this.database.TourSet, "TourStatus"));
                    this.synchronizationJobs.Add(new InternetSynchronization<IMessageStatusEx>(communication.SendMessageStatus, this.database.MessageStatusSet, "MessageStatus"));
                    this.synchronizationJobs.Add(new InternetSynchronization<IDrivingPeriodEx>(communication.SendDrivingPeriod, this.database.DrivingPeriodSet, "IDrivingPeriod"));
                    this.synchronizationJobs.Add(new InternetSynchronization<IVehicleMessageEx>(communication.SendMessage, this.database.VehicleMessageSet, "VehicleMessage"));
                    this.synchronizationJobs.Add(new GpsSynchronization(communication.SendGpsData, this.database.GpsDataSet));
                    this.synchronizationJobs.Add(new DictionarySynchronization<IFileEx, Guid>(communication.AddFile, this.database.FileSet, "AddFile"));
                    this.synchronizationJobs.Add(new DictionarySynchronization<IFileEx, Guid>(this.SynchronizeFile, this.database.FileSet, "SynchronizeFile", this.FileOrderSelector));
                };
            Task.Factory.StartNew(init);
        }

        public event EventHandler SynchronizationOccured;

        public event EventHandler SynchronizationFailed;

        public TimeSpan SynchronizationInterval
        {
            get
            {
                return this.period;
            }

            set
            {
                // Changing the interval while synchronization runs restarts the timer with the new
                // period; the first delay is lastSynch minus now, which is zero or negative once
                // lastSynch lies in the past.
                if (this.period != value)
                {
                    this.period = value;
                    if (this.synchStarted)
                    {
                        this.alarmProvider.StartTimer(TimerTag, (this.lastSynch - DateTimeOffset.Now), this.period);
                    }
                }
            }
        }

        /// <summary>
        /// Local time of the last DoSynch that got past the server fetch; a round that fails leaves
        /// it unchanged.
        /// </summary>
        public DateTime LastSynchronization { get; private set; }

        /// <summary>
        /// Set when a file transfer attempt fails or the cloud storage flags it. DoSynch then
        /// fetches server data before sending local data, and FileOrderSelector moves OpenTour
        /// files back.
        /// </summary>
        public bool PoorQuality { get; set; }

        public void StartDataSynchronization()
        {
            log.InfoFormat("Starting data synchronization. {0}", this.period);
            this.synchStarted = true;
            // Resetting the counter to -1 makes the first pass call GetNewTours; the zero delay
            // starts that pass at once.
            this.modificationCounter = -1;
            this.lastSynch = DateTimeOffset.Now;
            this.alarmProvider.StartTimer(TimerTag, TimeSpan.Zero, this.period);
        }

        public void LogOut()
        {
            // A pass already running still finishes after this, but because synchStarted is now
            // false it does not reschedule the timer.
            this.database.ClearSession();
            this.synchStarted = false;
            this.alarmProvider.StartTimer(TimerTag, TimeSpan.Zero, TimeSpan.Zero); // cancel timer for next wakeup

            this.pushNotificationManager?.ClearToken();
            log.Info("Data synchronization stopped.");
        }

        public void TriggerDataSynchronization(bool clear = false)
        {
            // WaitOne(0) only tests the event, without blocking. If a trigger is still pending
            // because no pass has reset it yet, this call is dropped, so a burst of push messages
            // collapses into one extra pass.
            if (!this.notified.WaitOne(0))
            {
                log.DebugFormat("TriggerDataSynchronization extra trigger send");
                this.notified.Set();
                if (clear)
                {
                    // With clear set, the next DoSynch fetches a session whatever counter the
                    // server reports.
                    this.modificationCounter = -1;
                }

                if (this.synchStarted)
                {
                    // The timer restart runs on a background task, so the caller does not block on
                    // the alarm provider call.
                    Task.Factory.StartNew(() => { this.alarmProvider.StartTimer(TimerTag, TimeSpan.Zero, this.period); });
                }
            }
            else
            {
                log.DebugFormat("TriggerDataSynchronization extra trigger skipped");
            }
        }

        public void Dispose()
        {
            log.Debug("Dispose: Shutdown synchronization gracefully.");
            // Releases the timer, drops every subscriber of both events and detaches from the push
            // notification manager.
            this.alarmProvider.RelaseTimer(TimerTag);
            this.SynchronizationOccured = null;
            this.SynchronizationFailed = null;
            this.synchStarted = false;

            if (this.pushNotificationManager != null)
            {
                this.pushNotificationManager.TokenChanged -= this.PushNotificationManagerTokenChanged;
                this.pushNotificationManager.MessageReceived -= this.PushNotificationManagerMessageReceived;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raised from inside the timer pass after each DoSynch that gets through the server fetch.
        /// </summary>
        protected internal void OnSynchronizationOccured(EventArgs e)
        {
            log.Info("OnSynchronizationOccured.");
            this.SynchronizationOccured?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when the connection check fails or a pass throws, including timeouts and the "No
        /// data" exception from DoSynch.
        /// </summary>
        protected void OnSynchronizationFailed(EventArgs e)
        {
            log.Info("OnSynchronizationFailed.");
            this.SynchronizationFailed?.Invoke(this, e);
        }

        /// <summary>
        /// Applies a session fetched from the server. Files are reconciled first. A session without
        /// push settings gets an empty PushNotificationSettings, so the SetSession call below
        /// always has settings to read. The session is then stored and read states are queued.
        /// </summary>
        private void DataSynchronizationUpdateContext(IVehicleSession session)
        {
            this.SynchroniseFiles(session);
            log.Debug("++ UpdateData.");
            if (session.PushNotification == null)
            {
                session.PushNotification = new PushNotificationSettings();
            }

            this.database.UpdateSession(session);
            this.AddArrivedStatus(session);

            var pns = session.PushNotification;
            this.pushNotificationManager?.SetSession(session.SessionId, pns.ApplicationId, pns.ApiKey, pns.DatabaseUrl, pns.SenderId);
            log.Debug("-- UpdateData.");
        }

        /// <summary>
        /// Queues status records that report to the server which messages and tours the vehicle has
        /// already seen, and updates the session objects to match.
        /// </summary>
        private void AddArrivedStatus(IVehicleSession session)
        {
            foreach (var message in session.Vehicle.Messages)
            {
                // Messages that have been shown or received are reported as read and marked read
                // locally. Acknowledged messages keep their state.
                if (message.Status == MessageStatus.MessageShown || message.Status == MessageStatus.MessageReceived)
                {
                    log.DebugFormat("Message mark as arrived tourid = {0} Current {1}", message.Guid, message.Status);
                    var messageStatus = this.database.MessageStatusSet.Create();
                    messageStatus.Guid = message.Guid;
                    messageStatus.Status = MessageStatus.MessageRead;
                    messageStatus.Timestamp = DateTime.Now;
                    messageStatus.Acknowledgment = false;
                    this.database.MessageStatusSet.Add(messageStatus);
                    message.Status = MessageStatus.MessageRead;
                } 
            }

            // A tour in any of the three arrived states gets a TourArrived record queued for
            // upload and switches to TourArrived; a paused arrival only becomes TourClosed
            // locally, and no record is sent for it.
            foreach (var tour in session.Vehicle.Tours)
            {
                if (tour.Status == TourStatus.Arrived_open || tour.Status == TourStatus.Arrived_closed || tour.Status == TourStatus.Arrived_wait_Open)
                {
                    log.DebugFormat("Tour mark as arrived tourid = {0} Current {1}", tour.Id, tour.Status);
                    var tourStatus = this.database.TourSet.Create();
                    tourStatus.Status = TourStatus.TourArrived;
                    tourStatus.TourId = tour.Id;
                    tourStatus.Timestamp = DateTime.Now;
                    tourStatus.Acknowledgment = false;
                    database.TourSet.Add(tourStatus);
                    tour.Status = TourStatus.TourArrived;
                } 
                else if (tour.Status == TourStatus.Arrived_paused)
                {
                    tour.Status = TourStatus.TourClosed;
                }
            }
        }

        /// <summary>
        /// The wake lock covers the whole loop and is released in finally. A trigger that arrives
        /// during a pass sets notified again, so the loop runs one more pass instead of waiting for
        /// the timer.
        /// </summary>
        private void TimerCallback(CancellationToken token)
        {
            try
            {
                this.alarmProvider.WakeLock(TimerTag);
                do
                {
                    // Resetting before the pass rather than after it means a trigger that comes in
                    // during the pass is not lost.
                    this.notified.Reset();
                    this.TimerCallbackInner(token);
                }
                while (this.notified.WaitOne(0));
            }
            finally
            {
                this.alarmProvider.WakeUnlock(TimerTag);
            }
        }

        private void TimerCallbackInner(CancellationToken token)
        {
            // Retry delay kept whenever the pass does not succeed: not being logged in, having no
            // connection or hitting an exception all leave it at one minute.
            var nextPeriod = TimeSpan.FromMinutes(1);
            log.DebugFormat("TimerCallback - synchronization started. PoorQuality {1} nextPeriod = {0}", nextPeriod, this.PoorQuality);
            try
            {
                if (!this.communication.LoggedIn)
                {
                    log.Error("Application not logged in.");
                    // Forgetting the counter makes the first pass after login fetch a session.
                    this.modificationCounter = -1;
                    return;
                }

                if (this.communication.CheckConnection())
                {
                    // A second DoSynch runs when the first reports that jobs run after the fetch
                    // changed data. Only if it did not, the files are scanned for any still
                    // waiting to be downloaded or checked against an external URL. Example: after
                    // a good-quality round, a file left ToBeDownloaded by the session just applied
                    // is transferred by the SynchronizeFile job in the second round.
                    if (this.DoSynch(token) || this.database.FileSet.Values.Any(f => f.Transmitted == TransmissionStatus.ToBeDownloaded || (f.Transmitted == TransmissionStatus.ToBeChecked && !string.IsNullOrWhiteSpace(f.ExternalUrl))))
                    {
                        // extra sync needed, launch again immediately
                        this.DoSynch(token);
                    }

                    // Storage cleaning and the switch to the configured period happen only after a
                    // round that got this far without throwing.
                    this.reportStorageCleaner?.Clean(this.database.VehicleSession);
                    nextPeriod = this.period;
                }
                else
                {
                    log.Debug("Connection failed");
                    this.OnSynchronizationFailed(EventArgs.Empty);
                }
            }
            catch (TimeoutException te)
            {
                // Timeouts are logged at debug level only and other exceptions at error level;
                // both raise SynchronizationFailed and keep the one-minute retry.
                log.DebugFormat("Exception occurred during synchronization {0}", ExceptionUtils.FlattenException(te));
                this.OnSynchronizationFailed(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occurred during synchronization {0}", ExceptionUtils.FlattenException(ex));
                this.OnSynchronizationFailed(EventArgs.Empty);
            }
            finally
            {
                // Runs on every outcome, including the early return when not logged in. The timer
                // restarts with nextPeriod as both first delay and period: one minute after a
                // failure, SynchronizationInterval after a success.
                this.lastSynch = DateTimeOffset.Now;
                log.DebugFormat("TimerCallback - synchronization finished. PoorQuality {1} nextPeriod = {0}", nextPeriod, this.PoorQuality);
                if (this.synchStarted)
                {
                    this.alarmProvider.StartTimer(TimerTag, nextPeriod, nextPeriod);
                }
            }
        }

        /// <summary>
        /// Runs one round and returns whether another is needed. In good quality, local data is
        /// sent before the server is asked for changes. In poor quality the fetch comes first and
        /// the jobs run afterwards, and their result becomes the return value. Example: with
        /// PoorQuality true and a job reporting a change, this returns true, and in the caller's
        /// second round the jobs run first unless a transfer failed again.
        /// </summary>
        private bool DoSynch(CancellationToken token)
        {
            bool forceLaunchSynch = false;
            var poorQuality = this.PoorQuality;
            if (!this.PoorQuality)
            {
                forceLaunchSynch = this.LaunchSynchJobs(token); // - send all 'own' data
            }

            // Cleared here, so a failure seen in the previous round only reorders this one;
            // LaunchSynchJobs may set it again.
            this.PoorQuality = false;

            var newCounter = this.communication.GetModificationCounter();
            log.DebugFormat("TimerCallback GetModificationCounter newCounter = {0} current {1} force {2}", newCounter, this.modificationCounter, forceLaunchSynch);
            // A session is requested when jobs changed data, when the server counter is -1, or
            // when it differs from the stored one; for example, stored 17 and server 17 with no
            // job changes skips the download.
            if (forceLaunchSynch || newCounter == -1 || newCounter != this.modificationCounter)
            {
                log.DebugFormat("TimerCallback GetNewTours newCounter = {0}, ", newCounter);

                var session = this.communication.GetNewTours(newCounter);
                if (session != null)
                {
                    this.DataSynchronizationUpdateContext(session);
                    // A vehicle without a counter is stored as 0.
                    this.modificationCounter = session.Vehicle.ModificationCounter.GetValueOrDefault();
                }
                else
                {
                    // A null session is raised as an exception, so TimerCallbackInner reports the
                    // round as failed and retries in a minute without updating
                    // LastSynchronization.
                    throw new Exception("No data");
                }
            }

            this.LastSynchronization = DateTime.Now;
            this.OnSynchronizationOccured(EventArgs.Empty);

            // Jobs run here only if the round began in poor quality; otherwise this returns false.
            return poorQuality && this.LaunchSynchJobs(token);
        }

        /// <summary>
        /// Moves one file between the device and cloud storage, making up to three attempts while
        /// not cancelled. A ToBeChecked file is uploaded and becomes Transmitted only when both the
        /// upload and the server's UploadFileFinished call succeed. A ToBeDownloaded file is
        /// fetched and its status is not changed here. Any other status returns false at once, as
        /// does a file without an external URL or a cloud storage without a connection string.
        /// </summary>
        private bool SynchronizeFile(IFileEx file, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(file.ExternalUrl) || string.IsNullOrWhiteSpace(this.cloudStorage.ConnectionString))
            {
                return false;
            }

            log.DebugFormat("SynchronizeFile {0}", file);
            for (int i = 3; i > 0 && !token.IsCancellationRequested; i--)
            {
                try
                {
                    if (file.Transmitted == TransmissionStatus.ToBeChecked)
                    {
                        var uploadTask = this.cloudStorage.UploadFile(file, token);
                        // Wait(token) throws when cancellation is requested; the catch logs it and
                        // the loop condition then stops further attempts.
                        uploadTask.Wait(token);
                        if (uploadTask.Result && this.communication.UploadFileFinished(file, token))
                        {
                            file.Transmitted = TransmissionStatus.Transmitted;
                            log.DebugFormat("SynchronizeFile Synced {0}", file);
                            return true;
                        }
                    }
                    else if (file.Transmitted == TransmissionStatus.ToBeDownloaded)
                    {
                        var downLoadTask = this.cloudStorage.DownloadFile(file, token);
                        downLoadTask.Wait(token);

                        if (downLoadTask.Result)
                        {   
                            log.DebugFormat("SynchronizeFile Downloaded {0}", file);
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }

                // Reached after every attempt that neither succeeded nor returned, whether it
                // failed or threw, so one failed attempt marks the connection as poor for ordering
                // and for the next round.
                this.PoorQuality = true;
            }

            return false;
        }

        /// <summary>
        /// Runs every job in order with the same token and returns true if any of them reported a
        /// change; because |= does not short-circuit, all jobs run even after one returns true.
        /// Poor quality is cleared first and afterwards reflects failed attempts in SynchronizeFile
        /// plus the cloud storage's own flag.
        /// </summary>
        private bool LaunchSynchJobs(CancellationToken token)
        {
            bool changed = false;
            this.PoorQuality = false;
            this.cloudStorage.PoorQuality = false;

            foreach (var synchronizationJob in this.synchronizationJobs)
            {
                changed |= synchronizationJob.Synchronize(token);
            }

            this.PoorQuality |= this.cloudStorage.PoorQuality;
            return changed;
        }

        /// <summary>
        /// Reconciles the local file set with the company's file list in a fixed order: missing
        /// files are repaired and log files pruned, then local files are matched against server
        /// entries, then server entries against local ones. After CheckServerFiles the list holds
        /// the local objects for server entries that have a local match, and UpdateFiles writes it
        /// back to the company before the local set is saved.
        /// </summary>
        private void SynchroniseFiles(IVehicleSession session)
        {
            if (session == null)
            {
                return;
            }

            var localFiles = this.database.FileSet;

            this.CheckFileCount(localFiles);

            // When Files is already an IList, that same list is edited in place; otherwise a copy
            // is edited and handed to UpdateFiles.
            var serverFiles = session.Vehicle.Company.Files as IList<IFile> ?? session.Vehicle.Company.Files.ToList();
            this.CheckLocalFiles(session, localFiles, serverFiles);

            this.CheckServerFiles(serverFiles, localFiles);

            CompanyEx.UpdateFiles(session.Vehicle.Company, serverFiles);

            localFiles.Save();

            // The connection string is set last, from the session just applied; SynchronizeFile
            // does not transfer anything while it is blank.
            this.cloudStorage.ConnectionString = session.Vehicle.Company.ConnectionString;
        }

        /// <summary>
        /// A downloadable server entry with no local record gets a new local record cloned from it,
        /// marked ToBeDownloaded with length 0. Unmatched OpenTour and CommunicationLog entries are
        /// dropped without a log line, and other unmatched types are logged and dropped. A matched
        /// entry is replaced in the list by the local object, which takes over a non-blank external
        /// URL and, on a checksum mismatch, the checksum and file name, and is queued for download
        /// again.
        /// </summary>
        private void CheckServerFiles(IList<IFile> serverFiles, IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            // check server files: update, create localFile, ignore
            foreach (var serverFile in serverFiles.ToList())
            {
                // Already transmitted OpenTour files are not logged, here and in CheckLocalFiles.
                if (serverFile.Type != FileType.OpenTour || serverFile.Transmitted != TransmissionStatus.Transmitted)
                {
                    log.DebugFormat("SynchroniseFiles [2] serverFile {0}", serverFile);
                }

                // Iterating a ToList snapshot lets the list be edited inside this loop.
                serverFiles.Remove(serverFile); // remove server files to let the local files be

                if (!localFiles.TryGetValue(serverFile.Guid, out var localFile))
                {
                    switch (serverFile.Type)
                    {
                        case FileType.Icon:
                        case FileType.Help:
                        case FileType.Manual:
                        case FileType.TourPlan:
                        case FileType.TransportOrder:
                        case FileType.ReportHtml:
                            log.DebugFormat("SynchroniseFiles  file to download found {0}", serverFile);
                            localFile = localFiles.Create();
                            // Wait blocks until cloning completes, before the record's status and
                            // length are overwritten.
                            localFile.CloneAsync(serverFile).Wait();
                            localFile.Transmitted = TransmissionStatus.ToBeDownloaded;
                            localFile.Length = 0;
                            localFiles.AddElem(localFile);
                            break;
                        case FileType.OpenTour:
                        case FileType.CommunicationLog:
                            break;
                        default:
                            log.DebugFormat("SynchroniseFiles  incoming file ignored {0}", serverFile);
                            break;
                    }
                }
                else
                {
                    // Update attributes
                    serverFiles.Add(localFile);
                    if (!string.IsNullOrWhiteSpace(serverFile.ExternalUrl) && localFile.ExternalUrl != serverFile.ExternalUrl)
                    {
                        localFile.ExternalUrl = serverFile.ExternalUrl;
                    }

                    if (localFile.Checksum != serverFile.Checksum)
                    {
                        localFile.Checksum = serverFile.Checksum;
                        localFile.Transmitted = TransmissionStatus.ToBeDownloaded;
                        localFile.FileName = serverFile.FileName;
                        log.DebugFormat("SynchroniseFiles  checksum update {0}", localFile);
                    }
                }
            }
        }

        /// <summary>
        /// Walks a snapshot of the local files, since Icon, Help, Manual and TourPlan records are
        /// removed from the set inside the loop. Files that have a server entry get their
        /// transmission states reconciled; files without one are kept, queued for upload again or
        /// removed, depending on type and state.
        /// </summary>
        private void CheckLocalFiles(IVehicleSession session, IPersistentDictionary<IFileEx, Guid> localFiles, IList<IFile> serverFiles)
        {
            // Current tour numbers and message guids decide whether a transmitted picture,
            // signature or attachment is still referenced.
            var tourNrs = session.Vehicle.Tours.Select(t => t.CarloTourNr).ToArray();
            var messageGuids = session.Vehicle.Messages.Select(t => t.Guid).ToList();
            // check localFiles clean or update
            IFileEx[] lfs = localFiles.Values.ToArray();
            foreach (var localFile in lfs)
            {
                var localType = localFile.Type;
                var serverFile = serverFiles.FirstOrDefault(x => x.Guid == localFile.Guid);

                if (localType != FileType.OpenTour || localFile.Transmitted != TransmissionStatus.Transmitted)
                {
                    log.DebugFormat("SynchroniseFiles localFile {0}", localFile);
                }

                if (serverFile != null)
                {
                    if (localType != FileType.OpenTour || serverFile.Transmitted != TransmissionStatus.Transmitted)
                    {
                        log.DebugFormat("SynchroniseFiles       serverFile {0}", serverFile);
                    }

                    serverFile.FileName = localFile.FileName; // update name since SignaturePicture, PicturePicture, CompanyLogo has it changed.
                    if (localFile.Transmitted == TransmissionStatus.ToBeDeleted)
                    {
                        serverFiles.Remove(serverFile);
                    } 
                    else if (localFile.Transmitted == TransmissionStatus.Transmitted && serverFile.Transmitted != TransmissionStatus.Transmitted && serverFile.Transmitted != TransmissionStatus.ToBeDeleted && serverFile.Transmitted != TransmissionStatus.ToRemove)
                    {
                        // The server no longer counts as having a file the device sent, so both
                        // sides go back to ToBeUploaded, or to ToBeChecked when the file has an
                        // external URL, and the jobs send it again.
                        serverFile.Transmitted = localFile.Transmitted = string.IsNullOrWhiteSpace(localFile.ExternalUrl) ? TransmissionStatus.ToBeUploaded : TransmissionStatus.ToBeChecked;
                    }
                    else if ((localFile.Transmitted == TransmissionStatus.ToBeChecked || localFile.Transmitted == TransmissionStatus.ToBeUploaded) && serverFile.Transmitted == TransmissionStatus.Transmitted)
                    {
                        // The server confirms a file that was still pending locally, so both sides
                        // are marked Transmitted.
                        localFile.Transmitted = serverFile.Transmitted = TransmissionStatus.Transmitted;
                    }
                    else if (localFile.Transmitted == TransmissionStatus.ToBeChecked && serverFile.Transmitted == TransmissionStatus.ToBeUploaded)
                    {
                        // A local file waiting for the cloud check while the server expects a
                        // direct upload stays ToBeChecked if it has an external URL and becomes
                        // ToBeUploaded if it has none.
                        localFile.Transmitted = string.IsNullOrWhiteSpace(localFile.ExternalUrl) ? TransmissionStatus.ToBeUploaded : TransmissionStatus.ToBeChecked;
                    }
                    else
                    {
                        if (serverFile.Transmitted == TransmissionStatus.ToRemove || serverFile.Transmitted == TransmissionStatus.ToBeDeleted)
                        {
                            // In any other combination, a server state of ToRemove or ToBeDeleted
                            // removes the local file through file storage; the returned task is
                            // not awaited.
                            this.fileStorage.RemoveFileAsync(localFile);
                        }
                    }
                }
                else
                {
                    log.DebugFormat("SynchroniseFiles serverFile NOT FOUND");
                    // Device-produced local-only files follow the rules below. Icon, Help, Manual
                    // and TourPlan records are dropped from the set because the server no longer
                    // lists them. Transmitted OpenTour and CommunicationLog files are removed, and
                    // other types are left alone.
                    switch (localType)
                    {
                        case FileType.SignaturePicture:
                        case FileType.PicturePicture:
                        case FileType.CompanyLogo:
                        case FileType.OpenTourHtml:
                        case FileType.TransportOrder:
                            if (localFile.Transmitted == TransmissionStatus.ToBeDeleted)
                            {
                                log.DebugFormat("SynchroniseFiles                    WAITING TO REMOVE - old pictures or signature {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName);
                            }
                            else if (localFile.Transmitted == TransmissionStatus.ToRemove)
                            {
                                log.DebugFormat("SynchroniseFiles                    TO REMOVE - deleted {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName);
                                this.fileStorage.RemoveFileAsync(localFile);  
                            }
                            else if (localType != FileType.TransportOrder && localFile.ToNr.HasValue && localFile.Transmitted == TransmissionStatus.Transmitted && !tourNrs.Contains(localFile.ToNr.Value))
                            {
                                // Example: a transmitted SignaturePicture with ToNr 42 while the
                                // session holds tours 40 and 41 is removed; with ToNr null it
                                // falls through and is uploaded again.
                                log.DebugFormat("SynchroniseFiles                    TO REMOVE - old pictures or signature {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName);
                                this.fileStorage.RemoveFileAsync(localFile);
                            }
                            else if (localType == FileType.TransportOrder && localFile.MessageGuid.HasValue && localFile.Transmitted == TransmissionStatus.Transmitted && !messageGuids.Contains(localFile.MessageGuid.Value))
                            {
                                // Message attachments are matched by MessageGuid instead of tour
                                // number.
                                log.DebugFormat("SynchroniseFiles                    TO REMOVE - old message attachments {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName);
                                this.fileStorage.RemoveFileAsync(localFile);
                            }
                            else
                            {
                                log.DebugFormat("SynchroniseFiles                    TO NEW");
                                // Anything else, including a Transmitted file that lacks a tour
                                // number or message guid, is queued for upload and added to the
                                // list so that CheckServerFiles keeps it.
                                localFile.Transmitted = TransmissionStatus.ToBeUploaded;
                                serverFiles.Add(localFile);
                            }

                            break;
                        case FileType.Icon:
                        case FileType.Help:
                        case FileType.Manual:
                        case FileType.TourPlan:
                            log.DebugFormat("SynchroniseFiles                       TO REMOVE - {0} {1}", localType, localFile.FileName);
                            localFiles.Remove(localFile.Guid);
                            break;
                        case FileType.OpenTour:
                        case FileType.CommunicationLog:
                            if (localFile.Transmitted == TransmissionStatus.Transmitted)
                            {
                                log.DebugFormat("SynchroniseFiles                    TO REMOVE - old logfiles or crashfiles {0}", localFile);
                                this.fileStorage.RemoveFileAsync(localFile);    
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Repairs records marked Transmitted whose file no longer exists on the device:
        /// server-provided types are queued for download again with length 0, device-produced types
        /// are removed through file storage, and other types are only logged. Above 100 records it
        /// then removes as many OpenTour and CommunicationLog files as the count exceeds 100, taken
        /// in file name order; 130 records remove up to 30 log files. Errors while pruning are
        /// logged and not rethrown.
        /// </summary>
        private void CheckFileCount(IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            // The ToList snapshot allows records to change while the loop runs.
            foreach (var file in localFiles.Values.Where(f => f.Transmitted == TransmissionStatus.Transmitted && !f.Exists()).ToList())
            {
                log.Warn($"CheckFileCount synced file not found {file}");
                switch (file.Type)
                {
                    case FileType.Icon:
                    case FileType.Help:
                    case FileType.Manual:
                    case FileType.TourPlan:
                        file.Transmitted = TransmissionStatus.ToBeDownloaded;
                        file.Length = 0;
                        break;
                    case FileType.SignaturePicture:
                    case FileType.PicturePicture:
                    case FileType.CompanyLogo:
                    case FileType.OpenTour:
                    case FileType.OpenTourHtml:
                    case FileType.CommunicationLog:
                    case FileType.CrashReport:
                    case FileType.TransportOrder:
                    case FileType.PictureVehicle:
                        this.fileStorage.RemoveFileAsync(file);
                        break;
                }
            }

            if (localFiles.Count > 100)
            {
                try
                {
                    log.WarnFormat("SynchroniseFiles too many files {0}", localFiles.Count);
                    int removeCount = Math.Max(localFiles.Count() - 100, 0);

                    var logFiles = localFiles.Values.Where(f => f.Type == FileType.OpenTour || f.Type == FileType.CommunicationLog)
                                    .OrderBy(f => f.FileName).Take(removeCount).ToList();
                    foreach (var f in logFiles)
                    {
                        log.DebugFormat("SynchroniseFiles logfile removed: {0}", f);
                        this.fileStorage.RemoveFileAsync(f);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }
        }

        /// <summary>
        /// Supplies the ordering key for the SynchronizeFile job: the file length, or null when the
        /// length is unknown. In poor quality an OpenTour file gets 1,073,741,824 added, so a
        /// 2,048-byte one keys as 1,073,743,872, above every other file smaller than that amount.
        /// </summary>
        private object FileOrderSelector(IFileEx file)
        {
            if (this.PoorQuality && file.Type == FileType.OpenTour)
            {
                return file.Length == null ? (int?)null : file.Length + 1024 * 1024 * 1024;
            }

            return file.Length;
        }

        /// <summary>
        /// Any push message, whatever it contains, requests an extra pass without clearing the
        /// counter.
        /// </summary>
        private void PushNotificationManagerMessageReceived(object sender, IPushMessage msg)
        {
            this.TriggerDataSynchronization();
        }

        /// <summary>
        /// Sends the new push token to the server under its own wake lock; a rejected or failed
        /// send clears the manager's token. The handler is only attached when the manager is
        /// non-null.
        /// </summary>
        private void PushNotificationManagerTokenChanged(object sender, EventArgs e)
        {
            try
            {
                this.alarmProvider.WakeLock("SendPushNotificationToken");
                if (!this.communication.SendPushNotificationToken(this.pushNotificationManager?.Token))
                {
                    this.pushNotificationManager.Token = null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                this.pushNotificationManager.Token = null;
            }
            finally
            {
                this.alarmProvider.WakeUnlock("SendPushNotificationToken");
            }
        }
    }
}
