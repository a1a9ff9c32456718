namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    using Pelbevio.InTouch.Contracts;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Common.Utils;
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Contracts.Logger;

    using LogOnResult = Pelbevio.InTouch.Contracts.LogOnResult;
    using TourStatus = Pelbevio.InTouch.InTouchService.Contracts.TourStatus;

    /// <summary>
    /// the internet communication class implements the http request and response message handling with the server
    /// </summary>
    public abstract class InternetCommunication : IDisposable, IInternetCommunication
    {
        /// <summary>
        /// The log instance
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(InternetCommunication));

        /// <summary>
        /// The Power lock interface
        /// </summary>
        private readonly IAlarmProvider alarmProvider;

        /// <summary>
        /// The context interface
        /// </summary>
        private readonly IDataAccessContext context;

        /// <summary>
        /// The application information provider
        /// </summary>
        private readonly IApplicationInfoProvider appInfoProvider;

        /// <summary>
        /// The factory which builds the webservice proxies
        /// </summary>
        private readonly IMobileServiceFactory mobileServiceFactory;

        /// <summary>
        /// The data synchronization object.
        /// </summary>
        private DataSynchronization dataSynchronization;

        /// <summary>
        /// The company id.
        /// </summary>
        private int companyId;

        /// <summary>
        /// Occures when the LogOn method is finished
        /// </summary>
        public event EventHandler<LogOnFinishedEventArgs> LogOnFinished;

        /// <summary>
        /// Occures when the session was expired on backend
        /// </summary>
        public event EventHandler SessionExpired;

        /// <summary>
        /// Occures when the VerifyCompany method is finished
        /// </summary>
        public event EventHandler<LogOnFinishedEventArgs> VerifyCompanyFinished;

        /// <summary>
        /// Occures when the LogOn method is finished
        /// </summary>
        public event EventHandler<LogOnFinishedEventArgs> CheckDuplicatedFinished;

        /// <summary>
        /// Gets a value indicating whether the user is logged into the server
        /// </summary>
        public bool LoggedIn => !string.IsNullOrEmpty(this.context.SessionId);

        /// <summary>
        /// If true we have no connection
        /// </summary>
        public bool Offline { get; private set; }

        /// <summary>
        /// Gets the time of the last synchronization
        /// </summary>
        public DateTime LastSynchronization => this.dataSynchronization.LastSynchronization;

        /// <summary>
        /// Accesses the session of the logged in vehicle.
        /// </summary>
        /// <returns>
        /// The vehicle session.
        /// </returns>
        public abstract IVehicleSession GetVehicleSession();

        /// <summary>
        /// Sets the status of the station.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="newStatus">The new status.</param>
        public abstract void SetStationStatus(IStation station, StationStatus newStatus);

        /// <summary>
        /// Sets an error status on the station.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="errorText">The error text.</param>
        public abstract void SetErrorStatus(IStation station, string errorText);

        /// <summary>
        /// Accknowledges the tour.
        /// </summary>
        /// <param name="tourId">The tour id.</param>
        public abstract void AcknowledgeTour(int tourId);

        /// <summary>
        /// Accknowledges the message.
        /// </summary>
        /// <param name="id">The message id.</param>
        public abstract void AcknowledgeMessage(Guid id);

        /// <summary>
        /// Creates the new message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The new message instance.</returns>
        public abstract IMessage CreateNewMessage(string message);

        /// <summary>
        /// Gets the HTML report.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="reportStorage">The report storage.</param>
        /// <param name="url">The URL for submitting the report.</param>
        /// <returns>True if we have a report.</returns>
        public abstract bool GetHtmlReport(IStation station, out string url, out IReportStorage reportStorage);

        /// <summary>
        /// Determines whether the HTML report is available.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="reportName">Name of the report.</param>
        /// <returns>True if we have an checklist.</returns>
        public abstract bool IsHtmlReportAvailable(IStation station, out string reportName);

        /// <summary>
        /// Gets the checklist storage, using the specified station.
        /// </summary>
        /// <param name="id">The checklist id.</param>
        /// <param name="storageType">Type of the storage.</param>
        /// <param name="checklist">The checklist.</param>
        /// <returns>The checklist storage.</returns>
        public abstract IChecklistStorage GetChecklistStorage(string id, StorageType storageType, IChecklist checklist);

        /// <summary>
        /// Gets the station storage, using the specified tour.
        /// </summary>
        /// <param name="tourId">The tour identifier.</param>
        /// <returns>The station storage.</returns>
        public abstract IStationStorage GetStationStorage(int tourId);

        /// <summary>
        /// Gets the loading units storage, using the specified station.
        /// </summary>
        /// <param name="stationId">The station identifier.</param>
        /// <returns>The loading unit storage.</returns>
        public abstract ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId);

        /// <summary>
        /// Creates a status change leave checklist message.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <param name="storage"> The storage of the leave proof.</param>
        /// <param name="stringProvider">The string provider.</param>
        public abstract void CreateNewMessageFromChecklist(Guid guid, IChecklistStorage storage, ILocalStringProvider stringProvider);

        /// <summary>
        /// We should not check to often
        /// </summary>
        private DateTime loginCheck = DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternetCommunication"/> class
        /// </summary>
        /// <param name="mobileServiceFactory">The mobile service factory provider.</param>
        /// <param name="context">The context.</param>
        /// <param name="appInfoProvider">The application info provider.</param>
        /// <param name="alarmProvider">The alarm provider.</param>
        /// <param name="serviceProvider">The mobile service provider.</param>
        /// <param name="pushNotificationManager">The push notification manager.</param>
        protected InternetCommunication(IMobileServiceFactory mobileServiceFactory, IDataAccessContext context, IApplicationInfoProvider appInfoProvider, IAlarmProvider alarmProvider, IMobileServiceProvider serviceProvider, IPushNotificationManager pushNotificationManager)
        {
            this.mobileServiceFactory = mobileServiceFactory;
            this.context = context;
            this.appInfoProvider = appInfoProvider;
            this.alarmProvider = alarmProvider;

            // Starts offline until the first successful synchronization.
            this.Offline = true;
            try
            {
                this.dataSynchronization = new DataSynchronization(this, serviceProvider, pushNotificationManager);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }

            // Subscribed after construction succeeded; Dispose unsubscribes the same handlers
            // before disposing the synchronization object.
            this.dataSynchronization.SynchronizationOccured += this.DataSynchronizationSynchronizationOccured;
            this.dataSynchronization.SynchronizationFailed += this.DataSynchronizationSynchronizationFailed;
        }

        /// <summary>
        /// Occurs when [synchronization occurred].
        /// Called when the Data is exchanged with the server.
        /// </summary>
        public event EventHandler SynchronizationOccurred
        {
            add
            {
                // After Dispose the synchronization object is null, so later subscriptions are
                // silently ignored.
                if (this.dataSynchronization != null)
                {
                    this.dataSynchronization.SynchronizationOccured += value;
                    // value.Target is null for a static handler, which makes this logging throw.
                    log.DebugFormat("SynchronizationOccurred event attached: {0}", value.Target.GetType());
                }
                else
                {
                    log.DebugFormat("SynchronizationOccurred event attached: dataSynchronization == null {0}", value.Target.GetType());
                }
            }

            remove
            {
                if (this.dataSynchronization != null)
                {
                    this.dataSynchronization.SynchronizationOccured -= value;
                    log.DebugFormat("SynchronizationOccurred event detached: {0}", value.Target.GetType());
                }
                else
                {
                    log.DebugFormat("SynchronizationOccurred event detached: dataSynchronization == null {0}", value.Target.GetType());
                }
            }
        }

        /// <summary>
        /// Occurs when [synchronization failed].
        /// Called when the Data is exchanged with the server failes.
        /// </summary>
        public event EventHandler SynchronizationFailed
        {
            add
            {
                if (this.dataSynchronization != null)
                {
                    this.dataSynchronization.SynchronizationFailed += value;
                }
            }

            remove
            {
                if (this.dataSynchronization != null)
                {
                    this.dataSynchronization.SynchronizationFailed -= value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the interval in which the synchronization occures.
        /// </summary>
        /// <value>The interval of synchronization.</value>
        public TimeSpan SynchronizationInterval
        {
            get
            {
                return this.dataSynchronization.SynchronizationInterval;
            }

            set
            {
                this.dataSynchronization.SynchronizationInterval = value;
            }
        }

        /// <summary>
        /// Every server call goes through here; a call without a held wake lock is only logged, not
        /// refused, so callers must take alarmProvider.WakeLock themselves.
        /// </summary>
        private IMobileServiceEx WebService
        {
            get
            {
                if (!this.alarmProvider.IsHeld())
                {
                    log.ErrorFormat("WebService acccess without power lock");
                }

                return this.mobileServiceFactory.GetWebservice();
            }
        }

        /// <summary>
        /// Begins the log on.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="companyPin">The company pin.</param>
        /// <param name="vehicleLogin">The vehicle login.</param>
        /// <param name="driverLogin">The driver login.</param>
        /// <param name="vehiclePin">The vehicle pin.</param>
        /// <param name="device">The device id.</param>
        /// <param name="sim">The phone number.</param>
        /// <param name="version">The app version.</param>
        /// <param name="forceLogin">if set to <c>true</c> we do not need to checkDuplicatedLogin.</param>
        /// <returns></returns>
        public async Task BeginLogOn(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, string sim, string version, bool forceLogin = false)
        {
            LogOnResult res;
            try
            {
                this.alarmProvider.WakeLock("BeginLogOn");
                await this.CheckClientUrl(company);
                string errorString;
                // forceLogin skips the duplicate check and is also passed to LoginAdvAsync, so the
                // server may take over an existing session.
                if (!forceLogin)
                {
                    errorString = await this.WebService.CheckDuplicatedLoginAsync(company, companyPin, vehicleLogin, driverLogin, vehiclePin, device);
                }
                else
                {
                    errorString = string.Empty;
                }

                if (!string.IsNullOrEmpty(errorString))
                {
                    // The server's duplicate text is told apart only by containing "Vehicle"; any
                    // other non-empty text is treated as a duplicated driver.
                    if (errorString.Contains("Vehicle"))
                    {
                        res = LogOnResult.DuplicatedVehicleLogin;
                    }
                    else
                    {
                        res = LogOnResult.DuplicatedDriverLogin;
                    }

                    this.context.SessionId = string.Empty;
                    log.ErrorFormat("WebServiceLoginDone DuplicatedLogin = {0}", errorString);
                }
                else
                {
                    string sessionId = await this.WebService.LoginAdvAsync(company, companyPin, vehicleLogin, driverLogin, vehiclePin, device, sim, version, forceLogin);
                    log.DebugFormat("WebServiceLoginDone {0}", MaskSessionId(sessionId));
                    if (string.IsNullOrWhiteSpace(sessionId))
                    {
                        res = LogOnResult.Failed;
                        this.context.SessionId = string.Empty;
                        log.ErrorFormat("WebServiceLoginDone SessionId = empty or null '{0}'", sessionId);
                    }
                    else if (Enum.TryParse(sessionId, out res))
                    {
                        this.context.SessionId = string.Empty;
                        log.WarnFormat("WebServiceLoginDone SessionId = '{0}'", sessionId);
                    }
                    else
                    {
                        this.context.SessionId = sessionId;
                        res = LogOnResult.Ok;
                        log.DebugFormat("WebServiceLoginDone OK SessionId = {0}", MaskSessionId(sessionId));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from CheckClientUrl or the duplicate check, ends as
                // Failed with the session cleared, so LoggedIn is false after a failed logon.
                this.context.SessionId = string.Empty;
                res = LogOnResult.Failed;
                log.DebugFormat("Exception occurred during logon. {0}", ExceptionUtils.FlattenException(ex));
            }
            finally
            {
                this.alarmProvider.WakeUnlock("BeginLogOn");
            }

            // Raised outside try/finally so handlers run after the wake lock is released, and
            // exactly once whatever path set res.
            this.OnLogOnFinished(new LogOnFinishedEventArgs(res, string.Empty));
        }

        /// <summary>
        /// Begins the verify company.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="companyPin">The company pin.</param>
        /// <returns>
        /// Start event on success
        /// </returns>
        public async Task BeginVerifyCompany(int company, int companyPin)
        {
            try
            {
                alarmProvider.WakeLock("BeginVerifyCompany");
                await CheckClientUrl(company);
                LogOnFinishedEventArgs res;
                try
                {
                    var val = await WebService.VerifyCompanyAsync(company, companyPin);
                    // Item1 is the verification outcome; Item2 is passed through to the event as
                    // its text.
                    res = new LogOnFinishedEventArgs(val.Item1 ? LogOnResult.Ok : LogOnResult.InvalidPin, val.Item2);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    res = new LogOnFinishedEventArgs(LogOnResult.Failed, string.Empty);
                }

                // Raised inside the outer try, so the wake lock is still held while handlers run;
                // an exception from CheckClientUrl or a handler propagates out of the task without
                // raising the event.
                this.OnVerifyCompanyFinished(res);
            }
            finally
            {
                this.alarmProvider.WakeUnlock("BeginVerifyCompany");
            }
        }

        /// <summary>
        /// Returns The Modification Number for the current Vehicle.
        /// </summary>
        /// <returns> The Modification Number for the current Vehicle.</returns>
        public int GetModificationCounter()
        {
            return this.WebService.GetModificationCounter(this.context.SessionId);
        }

        /// <summary>
        /// Checks if a login would result in a duplicated session.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <param name="companyPin">The company pin.</param>
        /// <param name="vehicleLogin">The vehicle login.</param>
        /// <param name="driverLogin">The driver login.</param>
        /// <param name="vehiclePin">The vehicle pin.</param>
        /// <param name="device">The device.</param>
        /// <returns>Task for the login.</returns>
        public Task BeginCheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device)
        {
            // The event always reports Ok with the server text as message, so an empty message
            // means no duplicate; only a fault gives Failed.
            return this.WebService.CheckDuplicatedLoginAsync(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, device).ContinueWith(this.WebServiceCheckDuplicatedLoginCompleted);
        }

        /// <summary>
        /// Triggers the connection to the server. For this the application calls in intervals.
        /// </summary>
        public void StartDataSynchronization()
        {
            this.dataSynchronization.StartDataSynchronization();
        }

        /// <summary>
        /// Sends a log out to the server
        /// </summary>
        public void LogOut()
        {
            this.alarmProvider.WakeLock("LogOut");
            Task.Run(
                () =>
                    {
                        try
                        {
                            // Send a logout to the server
                            if (this.LoggedIn)
                            {
                                // Fire-and-forget: the logout result is only logged, and local
                                // data is cleared below whether or not the server accepted it.
                                this.WebService.LogoutSessionAsync(this.context.SessionId).ContinueWith(
                                    res =>
                                        {
                                            try
                                            {
                                                log.DebugFormat("LogOutEnd {0}", res.Result);
                                            }
                                            catch (Exception ex)
                                            {
                                                log.Error(ex);
                                            }
                                        });
                                // Resets to company -1 with no URL right after starting the logout
                                // call; the logout request has already obtained its proxy, but any
                                // later call before a new logon has no service URL.
                                this.SetWebServiceUrl(-1, null);
                            }

                            // end the synchronization and clear all data on the client side
                            this.dataSynchronization.LogOut();
                        }
                        finally
                        {
                            this.alarmProvider.WakeUnlock("LogOut");
                        }
                    });
        }

        /// <summary>
        /// Triggers the connection to the server.
        /// </summary>
        public void TriggerDataSynchronization()
        {
            this.dataSynchronization.TriggerDataSynchronization(true);
        }

        /// <summary>
        /// Accesses the configuration.
        /// </summary>
        /// <returns>
        /// The configuration.
        /// </returns>
        public IInTouchConfiguration AccessConfiguration()
        {
            return this.GetVehicleSession()?.Vehicle?.Configuration;
        }

        /// <summary>
        /// Accesses the tour data.
        /// </summary>
        /// <returns>Liste of tours</returns>
        public IEnumerable<ITour> AccessTourData()
        {
            IVehicleSession vehicle = this.GetVehicleSession();
            if (vehicle?.Vehicle != null)
            {
                return vehicle.Vehicle.Tours.Where(t => t.Status != TourStatus.Hidden);
            }

            return Enumerable.Empty<ITour>();
        }

        /// <summary>
        /// Accesses the station files list.
        /// </summary>
        /// <param name="stationid">The stationid to select</param>
        /// <returns>
        /// a list containing the filenames of the logged in session
        /// </returns>
        public IList<IFile> AccessStationFiles(int stationid)
        {
            IVehicleSession vehicle = this.GetVehicleSession();
            if (vehicle?.Vehicle != null)
            {
                return vehicle.Vehicle.Company.Files.Where(f => f.StationId == stationid).ToList();
            }

            return new List<IFile>();
        }

        /// <summary>
        /// Get all tours which have to be confirmed with the user (confirmation dialog)
        /// </summary>
        /// <returns>
        /// All tours which has to be confirmed with the user
        /// </returns>
        public IEnumerable<ITour> AccessTourToConfirm()
        {
            IVehicleSession vehicle = this.GetVehicleSession();
            if (vehicle?.Vehicle != null)
            {
                return vehicle.Vehicle.Tours.Where(t => t.NeedsConfirmation);
            }

            return Enumerable.Empty<ITour>();
        }

        /// <summary>
        /// Sets the status of the tour.
        /// </summary>
        /// <param name="tour">The tour.</param>
        /// <param name="newTourStatus">The new tour status.</param>
        /// <param name="checkList">The check list status.</param>
        public virtual void SetTourStatus(ITour tour, TourStatus newTourStatus, IChecklistStorage checkList)
        {
            // Paused is stored as Started on the tour.
            if (newTourStatus == TourStatus.Paused)
            {
                newTourStatus = TourStatus.Started;
            }

            tour.Status = newTourStatus;
            this.dataSynchronization.OnSynchronizationOccured(EventArgs.Empty);
        }

        /// <summary>
        /// Sets the status of the station.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="newStationStatus">The new station status.</param>
        /// <param name="detailXml">The detail XML.</param>
        /// <param name="wab1">The wab1.</param>
        /// <param name="wab2">The wab2.</param>
        /// <param name="storage">The storage of the leave proof.</param>
        public virtual void SetStationStatus(IStation station, StationStatus newStationStatus, string detailXml, string wab1, string wab2, IChecklistStorage storage)
        {
            // Problem sets the flag and Arrived clears it, even though these states may not be
            // visible and so not stored as the station status below.
            if (newStationStatus == StationStatus.Problem)
            {
                station.ProblemReported = true;
            }
            else if (newStationStatus == StationStatus.Arrived)
            {
                station.ProblemReported = false;
            }

            // only visible states are applied to the station
            if (newStationStatus.IsVisible())
            {
                station.Status = newStationStatus;
                station.Wab1 = wab1;
                station.Wab2 = wab2;
            }

            // detailXml is taken as a weight only when it is a plain integer above zero; anything
            // else leaves the weight unchanged.
            if (int.TryParse(detailXml, out var weight))
            {
                if (weight > 0)
                {
                    station.Weight = weight;
                }
            }

            this.dataSynchronization.OnSynchronizationOccured(EventArgs.Empty);
        }

        /// <summary>
        /// Accesses the message data.
        /// </summary>
        /// <returns>Liste of messages</returns>
        public IEnumerable<IMessage> AccessMessageData()
        {
            IVehicleSession vehicle = this.GetVehicleSession();
            if (vehicle?.Vehicle != null)
            {
                return vehicle.Vehicle.Messages;
            }

            return Enumerable.Empty<IMessage>();
        }

        /// <summary>
        /// Gets the webservice URL.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns>the webservice url</returns>
        public string GetWebServiceUrl(int company)
        {
            if (this.companyId == company)
            {
                return this.mobileServiceFactory.WebServiceUrl;
            }

            return null;
        }

        /// <summary>
        /// Sets the webservice URL.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="url">the url.</param>
        public void SetWebServiceUrl(int company, string url)
        {
            this.companyId = company;
            this.mobileServiceFactory.WebServiceUrl = url;
        }

        /// <summary>
        /// Sends the status of a single tour
        /// </summary>
        /// <param name="tourStatus">the status of the tour</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool SendTourStatus(ITourStatusEx tourStatus, CancellationToken token)
        {
            // A status queued under an earlier session is sent with that session id; only when it
            // has none is the current session used. The same holds for the other Send methods.
            return this.WebService.SendTourStatus(tourStatus.SessionId ?? this.context.SessionId, tourStatus.TourId, tourStatus.Timestamp, tourStatus.DetailXml, (int)tourStatus.Status, tourStatus.Acknowledgment, tourStatus.CustomData);
        }

        /// <summary>
        /// Sends the status of a message
        /// </summary>
        /// <param name="messageStatus">Status of the message</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool SendMessageStatus(IMessageStatusEx messageStatus, CancellationToken token)
        {
            log.DebugFormat("SendMessageStatus s1 = {0} s2 = {1}", MaskSessionId(messageStatus.SessionId), MaskSessionId(this.context.SessionId));
            return this.WebService.SendMessageStatus(messageStatus.SessionId ?? this.context.SessionId, messageStatus.Timestamp, (int)messageStatus.Status, messageStatus.Guid, messageStatus.Acknowledgment);
        }

        /// <summary>
        /// Sends the status of a driving period
        /// </summary>
        /// <param name="drivingPeriod">Status of the driving period</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool SendDrivingPeriod(IDrivingPeriodEx drivingPeriod, CancellationToken token)
        {
            return this.WebService.SendDrivingPeriod(drivingPeriod.SessionId ?? this.context.SessionId, drivingPeriod.Timestamp, (int)drivingPeriod.Status);
        }

        /// <summary>
        /// Sends the gps data to the server
        /// </summary>
        /// <param name="gpsDatas">The data to send</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool SendGpsData(IEnumerable<IGpsDataEx> gpsDatas, CancellationToken token)
        {
            // Materialized once because the list is enumerated again to group failures by session.
            var lst = gpsDatas as IList<IGpsDataEx> ?? gpsDatas.ToList();
            
            // Each point becomes "session#lat#lon#timestamp"; coordinates use invariant culture so
            // the decimal separator is always a dot, e.g.
            // "abc#53.55#9.99#2020-01-01T10:00:00.0000000Z" with the "O" round-trip format.
            var readyToCompress =
                lst.Select(
                    gpsData =>
                    string.Format(
                        "{0}#{1}#{2}#{3:O}",
                        gpsData.SessionId,
                        gpsData.Latitude.ToString(CultureInfo.InvariantCulture),
                        gpsData.Longitude.ToString(CultureInfo.InvariantCulture),
                        gpsData.Timestamp)).ToList();
            
            //// Compress & serialize is done separately, because we cannot add additional header bytes
            byte[] toSend = Compress(readyToCompress);
            var failed = !this.WebService.SendGpsDatas(toSend);

            if (failed)
            {
                log.Error($"SendGpsDatas failed count={readyToCompress.Count}");
                // Session ids are masked before logging; only the last four characters are
                // written.
                foreach (var group in lst.GroupBy(gps => gps.SessionId))
                {
                    log.ErrorFormat("SendGpsDatas SessionId={0} count={1}", MaskSessionId(group.Key), group.Count());
                }
            }

            return !failed;
        }

        /// <summary>
        /// Sends a new message to the server.
        /// This also allows to send error logs from logreader.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>returns true on success.</returns>
        public bool SendMessage(IVehicleMessageEx message, CancellationToken token)
        {
            return this.WebService.SendMessage(message.SessionId ?? this.context.SessionId, message.Text, message.Timestamp, message.Guid);
        }

        /// <summary>
        /// Gets the last driving period in case the app crashed or got killed
        /// </summary>
        /// <param name="since">out: the timestamp</param>
        /// <returns>the status</returns>
        public DrivingState GetLastDrivingPeriod(out DateTime since)
        {
            DateTimeOffset res;
            var val = (DrivingState)this.WebService.GetLastDrivingPeriod(this.context.SessionId, out res);
            // The server timestamp is converted to UTC before being handed out.
            since = res.UtcDateTime;
            return val;
        }

        /// <summary>
        /// Sends the status of a station
        /// </summary>
        /// <param name="stationStatus">the station status</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool SendStationStatus(IStationStatusEx stationStatus, CancellationToken token)
        {
            return this.WebService.SendStationStatusAdv(
                stationStatus.SessionId ?? this.context.SessionId,
                stationStatus.TourId,
                stationStatus.StationId,
                stationStatus.Timestamp,
                (int)stationStatus.Status,
                stationStatus.DetailXml,
                stationStatus.Wab1,
                stationStatus.Wab2,
                stationStatus.CustomData,
                stationStatus.LoadingUnitsExchange);
        }

        /// <summary>
        /// Uploads the file finished message.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="token">An optional cancellation token.</param>
        /// <returns>True on success.</returns>
        public bool UploadFileFinished(IFileEx file, CancellationToken token)
        {
            // Always uses the current session, unlike the status methods that prefer the item's
            // own session id.
            return this.WebService.UploadFileFinished(
                this.context.SessionId,
                file.Guid,
                file.ExternalUrl);
        }

        /// <summary>
        /// Adds the file.
        /// Return true on success
        /// </summary>
        /// <param name="file">The status file.</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        /// returns true on success
        /// </returns>
        public bool AddFile(IFileEx file, CancellationToken token)
        {
            // At most three attempts while not cancelled; any pending upload with a non-empty URL
            // or a successful delete returns at once, a failed attempt loops again.
            for (int i = 3; !token.IsCancellationRequested && i > 0; i--)
            {
                if (file.Transmitted == TransmissionStatus.ReadyToTransmit)
                {
                    try
                    {
	                    var length = file.Length.GetValueOrDefault();
                        log.DebugFormat("AddFile {0} {1} len = {2}", file.Guid, file.FileName, length);
                        // A missing or zero length counts as a failed attempt and is retried,
                        // though the length cannot change between attempts.
                        if (length > 0)
                        {
                            file.ExternalUrl = this.WebService.AddFile(
                                this.context.SessionId,
                                file.Guid,
                                file.Checksum,
                                Path.GetFileName(file.FileName),
                                file.Type,
                                file.ToNr,
                                file.TaNr,
                                file.StationId,
                                length,
                                file.MessageGuid);
                            // An empty or whitespace ExternalUrl means the server refused; the
                            // file stays ReadyToTransmit for the next attempt.
                            if (!string.IsNullOrWhiteSpace(file.ExternalUrl))
                            {
                                file.Transmitted = TransmissionStatus.Transmitted;
                                log.DebugFormat("AddFile {0} {1} len = {2} {3}", file.Guid, file.FileName, length, file.ExternalUrl);
                                return true;
                            }

                            log.WarnFormat("AddFile {0} failed", file.Guid);
                        }
                        else
                        {
                            log.ErrorFormat("AddFile Length = 0 {0} {1} ", file.Guid, file.FileName);
                        }
                    }
                    catch (System.TimeoutException exTo)
                    {
                        log.ErrorFormat("AddFile {0} {1} ", file.Guid, file.FileName);
                        log.Error("AddFile", exTo);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("AddFile {0} {1} ", file.Guid, file.FileName);
                        log.Error("AddFile", ex);
                    }
                }
                else if (file.Transmitted == TransmissionStatus.ToDelete)
                {
                    log.DebugFormat("DeleteFile at webservice {0} {1}", file.Guid, file.FileName);
                    // Unlike uploads, a delete that throws is not caught and leaves the method.
                    if (this.WebService.DeleteFile(this.context.SessionId, file.Guid))
                    {
                        file.Transmitted = TransmissionStatus.DeletedAtBackend;
                        return true;
                    }

                    log.WarnFormat("DeleteFile at webservice failed {0} {1}", file.Guid, file.FileName);
                }
                else
                {
                    // Any other transmission state has nothing to send and reports false without
                    // calling the server.
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Releases all resources used (should be implemented in a derived class).
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.dataSynchronization != null)
            {
                this.dataSynchronization.SynchronizationOccured -= this.DataSynchronizationSynchronizationOccured;
                this.dataSynchronization.SynchronizationFailed -= this.DataSynchronizationSynchronizationFailed;
                this.dataSynchronization.Dispose();
                // Nulled so the custom event accessors ignore later subscribe and unsubscribe
                // calls; LastSynchronization and the sync methods throw after disposal.
                this.dataSynchronization = null;
            }

            this.LogOnFinished = null;
            this.SessionExpired = null;
            this.VerifyCompanyFinished = null;
            this.CheckDuplicatedFinished = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the new tours.
        /// </summary>
        /// <param name="modificationCounter">The modification counter.</param>
        /// <returns>null if no Result</returns>
        internal IVehicleSession GetNewTours(int modificationCounter)
        {
            // The server sends GZip-compressed UTF-8 JSON; Decompress returns a stream already
            // rewound to position 0.
            using (MemoryStream myData = Decompress(this.WebService.GetNewToursCompressed(this.context.SessionId, modificationCounter)))
            {
                var itemData = myData.ToArray();
                var vehSession = JsonSerializationHelper.DeserializeSession(Encoding.UTF8.GetString(itemData, 0, itemData.Length));
                vehSession.SessionId = this.context.SessionId;
                // The stored counter is the one requested, not one from the payload, so the next
                // call asks for changes since this value.
                vehSession.Vehicle.ModificationCounter = modificationCounter;
                // Each download may move the client to the company's alternative URL; a null
                // AlternativeClientUrl clears the service URL, not just leaves it unchanged.
                this.SetWebServiceUrl(vehSession.Vehicle.Company.CompanyId, vehSession.Vehicle.Company.AlternativeClientUrl);
                return vehSession;
            }
        }

        /// <summary>
        /// Used internally to send new push notification token to the server.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>True on success.</returns>
        internal bool SendPushNotificationToken(string token)
        {
            // Sends only when logged in and the token differs from the one in the session;
            // otherwise it reports success without a call, so a logged-out client never retries
            // this.
            if (this.LoggedIn && (this.GetVehicleSession()?.PushNotification?.Token != token))
            {
                return this.WebService.SendPushNotificationToken(this.context.SessionId, token);
            }

            return true;
        }

        /// <summary>
        /// Called regularily to check weater the backend is available
        /// </summary>
        /// <returns>
        ///   <c>true</c> if we have a connection to server; otherwise, <c>false</c>.
        /// </returns>
        internal bool CheckConnection()
        {
            // Two attempts; only an exception triggers the second one, a false answer returns
            // immediately.
            for (int tryCount = 2; tryCount > 0; tryCount--)
            {
                try
                {
                    log.DebugFormat("++CheckConnection {0}", tryCount);
                    var res = this.WebService.ConnectivityTest();
                    log.DebugFormat("--CheckConnection {0}", res);
                    return res;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    log.ErrorFormat("CheckConnection {0}", this.appInfoProvider.GetNetworkState());
                }
            }

            log.DebugFormat("--CheckConnection END no more retries");
            return false;
        }

        /// <summary>
        /// Accknowledges the tour.
        /// </summary>
        /// <param name="tour">The tour.</param>
        protected virtual void AcknowledgeTour(ITour tour)
        {
            tour.NeedsConfirmation = false;
        }

        /// <summary>
        /// Accknowledges the message.
        /// </summary>
        /// <param name="message">The message.</param>
        protected virtual void AcknowledgeMessage(IMessage message)
        {
            message.NeedsConfirmation = false;
            message.Status = MessageStatus.Read;
        }

        /// <summary>
        /// Invokes the LogOnFinished handler
        /// </summary>
        protected virtual void OnLogOnFinished(LogOnFinishedEventArgs args)
        {
            log.DebugFormat("OnLogOnFinished res = {0}", args.Result);
            this.LogOnFinished?.Invoke(this, args);
        }

        /// <summary>
        /// Invokes the VerifyCompany Finished Event
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnVerifyCompanyFinished(LogOnFinishedEventArgs e)
        {
            this.VerifyCompanyFinished?.Invoke(this, e);
        }

        /// <summary>
        /// Invokes the LogOn Finished Event
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnCheckDuplicatedFinished(LogOnFinishedEventArgs e)
        {
            this.CheckDuplicatedFinished?.Invoke(this, e);
        }

        /// <summary>
        /// Called when session is server expired.
        /// </summary>
        protected virtual void OnSessionExpiered()
        {
            // Cleared before the event so handlers already see LoggedIn as false.
            this.context.SessionId = string.Empty;
            this.SessionExpired?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns a form of the session id that is safe to write to the log.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The masked session id.</returns>
        private static string MaskSessionId(string sessionId)
        {
            if (sessionId == null)
            {
                return "<NULL>";
            }

            // Ids of four characters or fewer are fully hidden; longer ones keep the last four,
            // e.g. "abcdef12" gives "****ef12".
            if (sessionId.Length <= 4)
            {
                return "****";
            }

            return "****" + sessionId.Substring(sessionId.Length - 4);
        }

        /// <summary>
        /// Compresses the specified object into an array of bytes
        /// </summary>
        /// <param name="toCompress">Object to compress</param>
        /// <returns>
        /// Compressed object data as bytes
        /// </returns>
        private static byte[] Compress(object toCompress)
        {
            // The serializer is built from the runtime type, so for SendGpsData this is XML of a
            // List<string>, not of the GPS objects.
            XmlSerializer serializer = new XmlSerializer(toCompress.GetType());
            using (MemoryStream outputStream = new MemoryStream())
            {
                serializer.Serialize(outputStream, toCompress);
                using (MemoryStream compressedStream = new MemoryStream())
                {
                    // The GZipStream must be disposed before ToArray so the gzip trailer is
                    // written; reading compressedStream inside the using would give truncated
                    // data.
                    using (GZipStream gzip = new GZipStream(compressedStream, CompressionMode.Compress))
                    {
                        gzip.Write(outputStream.ToArray(), 0, outputStream.ToArray().Length);
                        gzip.Flush();
                    }

                    return compressedStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Decompresses the specified compressed data.
        /// </summary>
        /// <param name="toDecompress">To decompress.</param>
        /// <returns>The stream to read the decompressed data from.</returns>
        private static MemoryStream Decompress(byte[] toDecompress)
        {
            MemoryStream res = new MemoryStream();

            // Byte-by-byte copy; the outer compressed MemoryStream is released with the GZipStream
            // on Dispose, the result stream is owned by the caller.
            var gzi = new GZipStream(new MemoryStream(toDecompress), CompressionMode.Decompress);
            int inte;

            // decompress the data to a memstream
            while ((inte = gzi.ReadByte()) != -1)
            {
                res.WriteByte((byte)inte);
            }

            // start for reading from index = 0
            res.Position = 0;
            gzi.Dispose();

            return res;
        }

        /// <summary>
        /// Gets the webservice URL from the server if needed.
        /// </summary>
        /// <param name="company">The company id.</param>
        /// <returns></returns>
        private async Task CheckClientUrl(int company)
        {
            // The client URL is fetched only when switching company; companyId starts at 0 and is
            // reset to -1 on logout, so the next logon always asks again.
            if (this.companyId == company)
            {
                return;
            }

            try
            {
                string url = await this.WebService.GetClientUrlAsync(company);
                // A null URL keeps the previous service URL and companyId, so the lookup is
                // repeated on the next call; failures are only warnings and logon proceeds on the
                // current URL.
                if (url != null)
                {
                    this.SetWebServiceUrl(company, url);
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex);
            }
        }

        private void DataSynchronizationSynchronizationOccured(object sender, EventArgs e)
        {
            // Any successful sync marks the client online and resets the login-check timer.
            this.Offline = false;

            this.loginCheck = DateTime.MinValue;
            log.DebugFormat("DataSynchronizationSynchronizationOccured {0}", this.appInfoProvider.GetNetworkState());
            log.DebugFormat("DataSynchronizationSynchronizationOccured {0}", this.appInfoProvider.GetServicePointInfo(this.mobileServiceFactory.WebServiceUrl, false));
            log.DebugFormat("DataSynchronizationSynchronizationOccured {0}", this.appInfoProvider.GetPowerInfo());

            var conf = this.AccessConfiguration();
            if (conf != null)
            {
                // A zero or negative MaxLogSize falls back to 102400; a null LogLevel means
                // everything is logged.
                LogManager.MaxFileSize = conf.MaxLogSize > 0 ? conf.MaxLogSize : 102400;
                LogManager.Threshold = conf.LogLevel ?? Mobile.Contracts.Logger.Level.All;
            }
        }

        private void DataSynchronizationSynchronizationFailed(object sender, EventArgs e)
        {
            log.DebugFormat("++DataSynchronizationSynchronizationFailed LoggedIn = {1} {0}", this.appInfoProvider.GetNetworkState(), this.LoggedIn);
            log.DebugFormat("DataSynchronizationSynchronizationFailed {0}", this.appInfoProvider.GetServicePointInfo(this.mobileServiceFactory.WebServiceUrl, true));
            log.DebugFormat("DataSynchronizationSynchronizationFailed {0}", this.appInfoProvider.GetPowerInfo());

            this.Offline = true;

            if (this.LoggedIn)
            {
                // Rate-limits the LoggedIn probe to one every five minutes while sync keeps
                // failing; a successful sync resets loginCheck to MinValue, so the first failure
                // after any success probes at once.
                if (this.loginCheck < DateTime.Now.AddMinutes(-5))
                {
                    // This wake lock is released only in WebServiceLoginCheckCompleted, so the
                    // continuation must always run; it is attached with ContinueWith and no
                    // options, so it runs on fault and cancellation too.
                    this.alarmProvider.WakeLock("LoggedInAsync");
                    log.DebugFormat("DataSynchronizationSynchronizationFailed LoggedInAsync {0}", MaskSessionId(this.context.SessionId));
                    this.WebService.LoggedInAsync(this.context.SessionId)
                        .ContinueWith(this.WebServiceLoginCheckCompleted);

                    // Stamped after the call is issued, not when it completes, so a slow or
                    // hanging probe still blocks a second probe for five minutes.
                    this.loginCheck = DateTime.Now;
                }
            }
            else
            {
                // Not logged in means SessionId is already empty; raising SessionExpired here lets
                // the UI return to login even though no server check was made.
                this.OnSessionExpiered();
            }

            log.DebugFormat("--DataSynchronizationSynchronizationFailed {0}", this.WebService);
        }

        private void WebServiceCheckDuplicatedLoginCompleted(Task<string> task)
        {
            LogOnFinishedEventArgs res;
            try
            {
                // Logged at error level on every completion, including success.
                log.ErrorFormat("WebServiceCheckDuplicatedLoginCompleted task canceled = {0} completed = {1} faulted = {2}", task.IsCanceled, task.IsCompleted, task.IsFaulted);
                res = new LogOnFinishedEventArgs(LogOnResult.Ok, task.Result);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                res = new LogOnFinishedEventArgs(LogOnResult.Failed, string.Empty);
            }

            this.OnCheckDuplicatedFinished(res);
        }

        private void WebServiceLoginCheckCompleted(Task<bool> task)
        {
            try
            {
                log.DebugFormat("WebServiceLoginCheckCompleted task canceled = {0} completed = {1} faulted = {2}", task.IsCanceled, task.IsCompleted, task.IsFaulted);
                log.DebugFormat("WebServiceLoginCheckCompleted {0}", task.Result);
                // Only an explicit false from the server expires the session; a faulted or
                // cancelled task throws on task.Result above and is merely logged, so network
                // errors never log the driver out.
                if (task.IsCompleted && !task.Result)
                {
                    this.OnSessionExpiered();
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex);
            }
            finally
            {
                this.alarmProvider.WakeUnlock("LoggedInAsync");
            }
        }
    }
}
