/*
 * Drives log-on to the service as a state machine over LoginState, recording progress as a stage
 * in the log-on data storage. Requests to the communication service for company verification and
 * log-on are answered through its finished events, whose handlers set LoginState and the stored
 * stage. Each LoginState change is posted to LoginStateChanged, where the internal subscriber
 * starts data synchronization in the logged-in states and stops it otherwise. A failed
 * synchronization can lead to a session check and a relogin, and a relogin that ends offline is
 * retried by a timer every ten minutes. StartAsync must run first: it subscribes the handlers,
 * creates the timer and derives the starting state from the stored stage.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class LogOnProcess : StartableTaskBase, ILogOnProcess
    {
        /// <summary>
        /// Tag shared by the wake lock and the retry timer; LoginAsync takes the lock and the
        /// log-on finished handler releases it.
        /// </summary>
        private const string LogOnPorcessTag = "LogonProcessTag";

        /// <summary>
        /// Retry interval, used only when a relogin ends offline.
        /// </summary>
        private static readonly TimeSpan retryPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// States in the same group share a screen, and NeedsNavigation reports a move only when
        /// the group changes. For example, NotLoggedIn to Offline stays in group 0 and needs no
        /// navigation, while CompanyVerified (1) to LoginRequest (2) does.
        /// </summary>
        private static readonly Dictionary<LoginState, int> loginStateNavigationGroups = new Dictionary<LoginState, int>
        {
            { LoginState.None, -1 },
            { LoginState.SynchronizationStopped, 0 },
            { LoginState.NotLoggedIn, 0 },
            { LoginState.CompanyRequest, 0 },
            { LoginState.CompanyDisabled, 0 },
            { LoginState.Offline, 0 },
            { LoginState.CompanyVerification, 0 },
            { LoginState.LoggedInOffline, 1 },
            { LoginState.RemoteLoginRequest, 1 },
            { LoginState.CompanyVerified, 1 },
            { LoginState.RequestNotCompleted, 1 },
            { LoginState.NotSetup, 1 },
            { LoginState.VehicleNotAssigned, 1 },
            { LoginState.NotLoggedInOffline, 1 },
            { LoginState.LoginRequest, 2 },
            { LoginState.LoggedIn, 3 }
        };

        private static readonly ILog log = LogManager.GetLogger(typeof(LogOnProcess));

        private readonly ILogOnCommunicationService communicationService;
        private readonly IPushNotificationManager pushNotificationManager;
        private readonly IAlarmProvider alarmProvider;
        private readonly IDevice device;
        private readonly IDataAccessContext context;
        private readonly IDataSynchronization dataSynchronization;
        private readonly ILogOnDataStorage logOnDataStorage;

        private LoginState loginState;
        /// <summary>
        /// True while the current attempt is an automatic relogin; the timer callback and the
        /// offline retry both depend on it.
        /// </summary>
        private bool reloginMode;
        /// <summary>
        /// Kept so that a timer retry resends the same force flag.
        /// </summary>
        private bool forceLogin;

        /// <summary>
        /// Time of the last recorded session check; MinValue makes the next check call the service.
        /// </summary>
        private DateTime loginCheck = DateTime.MinValue;

        public LogOnProcess(
            ILogOnCommunicationService communicationService,
            IPushNotificationManager pushNotificationManager,
            IAlarmProvider alarmProvider,
            IDevice deviceProvider,
            IDataAccessContext context,
            IDataSynchronization dataSynchronization,
            ILogOnDataStorage logOnDataStorage)
        {
            this.communicationService = communicationService;
            this.pushNotificationManager = pushNotificationManager;
            this.alarmProvider = alarmProvider;
            device = deviceProvider;
            this.context = context;
            this.dataSynchronization = dataSynchronization;
            this.logOnDataStorage = logOnDataStorage;

            // Starting in LoginRequest makes LoginAsync return at once until StartAsync has moved
            // the state.
            loginState = LoginState.LoginRequest;
        }

        public event EventHandler LoginStateChanged;

        /// <summary>
        /// Holds the last rejected log-on result for the screen; it is set only for the
        /// wrong-credential and unrecognised outcomes.
        /// </summary>
        public LogOnResult LoginResult { get; private set; }

        public LoginState LoginState
        {
            get
            {
                return loginState;
            }

            private set
            {
                // The event is raised only on a change, so assigning the same state again notifies
                // nobody and synchronization is not restarted.
                if (loginState != value)
                {
                    log.Debug("New login state = " + value.ToString());

                    loginState = value;
                    OnLoginStateChanged();
                }
            }
        }

        public async Task LoginAsync(bool isThisRetry, bool forceLoginIn, CancellationToken token)
        {
            log.Debug(
                string.Format(
                    "LoginRequest state:{0} company:{1} vehicle:{2} driver:{3} retry:{4} forceLogin:{5}",
                    LoginState,
                    logOnDataStorage.CompanyIdentification,
                    logOnDataStorage.VehicleIdentification,
                    logOnDataStorage.DriverIdentification,
                    isThisRetry,
                    forceLogin));

            // A request already in flight is not sent twice; this is also why StartAsync sets
            // RemoteLoginRequest before calling here.
            if (LoginState == LoginState.LoginRequest)
            {
                return;
            }

            forceLogin = forceLoginIn;
            reloginMode = isThisRetry;

            // Held until CommunicationServiceLogonFinished releases it; the early return above
            // takes no lock.
            alarmProvider.WakeLock(LogOnPorcessTag);
            await pushNotificationManager.InitTokenAsync(
                "<firebase-app-id>",
                "<firebase-api-key>",
                "<firebase-database-url>",
                "<firebase-sender-id>");

            // Built from the stored credentials, so callers must update logOnDataStorage before
            // calling.
            var loginDto = new InTouchLoginDto
            {
                CompanyId = logOnDataStorage.CompanyIdentification,
                CompanyPin = logOnDataStorage.CompanyPin,
                VehicleLogin = logOnDataStorage.VehicleIdentification,
                DriverLogin = logOnDataStorage.DriverIdentification,
                VehiclePin = logOnDataStorage.VehiclePin,
                DeviceId = device.DeviceInfo,
                SimId = device.DeviceId,
                Version = device.ApplicationVersion,
                ForceLogin = forceLogin,
                Token = pushNotificationManager.Token
            };

            if (!reloginMode)
            {
                LoginState = LoginState.LoginRequest;
                await communicationService.LogOnAsync(loginDto, token);
            }
            else
            {
                // During a relogin, a LoggedIn state is kept so the state handler does not stop
                // data synchronization while the request runs; any other state moves to
                // LoginRequest.
                if (LoginState != LoginState.LoggedIn)
                {
                    LoginState = LoginState.LoginRequest;
                }

                await communicationService.LogOnAsync(loginDto, token);
            }
        }

        /// <summary>
        /// Uses the given credentials instead of the stored ones and cannot be cancelled;
        /// forceLogin keeps whatever value the last LoginAsync set.
        /// </summary>
        public Task RemoteLoginAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin)
        {
            LoginState = LoginState.LoginRequest;

            var loginDto = new InTouchLoginDto
            {
                CompanyId = company,
                CompanyPin = companyPin,
                VehicleLogin = vehicleLogin,
                DriverLogin = driverLogin,
                VehiclePin = vehiclePin,
                DeviceId = device.DeviceInfo,
                SimId = device.DeviceId,
                Version = device.ApplicationVersion,
                ForceLogin = forceLogin,
                Token = pushNotificationManager.Token
            };

            return communicationService.LogOnAsync(loginDto, CancellationToken.None);
        }

        public bool NeedsNavigation(LoginState oldValue, LoginState newValue)
        {
            int oldGroup, newGroup;
            // An unmapped state on either side counts as a navigation.
            if (loginStateNavigationGroups.TryGetValue(oldValue, out oldGroup)
                && loginStateNavigationGroups.TryGetValue(newValue, out newGroup)
                && oldGroup == newGroup)
            {
                return false;
            }

            return true;
        }

        public async Task LogOutAsync(LogOutType logOutType, CancellationToken token)
        {
            log.Debug(string.Format("LogOut {0}", logOutType));
            var sessionId = context.SessionId;
            // Ends relogin mode so the timer callback does nothing, and the timer is pushed out
            // with a TimeSpan.MaxValue due time.
            reloginMode = false;

            alarmProvider.StartTimer(LogOnPorcessTag, TimeSpan.MaxValue, TimeSpan.Zero);

            // Without a session there is nothing to end on the server, so the push token is left
            // in place as well.
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                await communicationService.LogOutAsync(sessionId, token);
                await pushNotificationManager.ClearTokenAsync();
            }

            // Passing through LoginRequest first makes the final assignment below a real change,
            // so LoginStateChanged fires even when the new state equals the state before logout.
            LoginState = LoginState.LoginRequest;
            dataSynchronization.StopDataSynchronization();

            log.Debug(string.Format("LogOut after webservice call {0}", logOutType));

            // Logout forgets the company too; Logoff keeps the company and returns to vehicle
            // entry; any other type also drops the web-service URL and asks for the company again.
            if (logOutType == LogOutType.Logout)
            {
                logOnDataStorage.AppState = LoginAppState.Initial;
                forceLogin = false;
                LoginState = LoginState.NotLoggedIn;
            }
            else if (logOutType == LogOutType.Logoff)
            {
                logOnDataStorage.AppState = LoginAppState.CompanyDataProvided;
                LoginState = LoginState.CompanyVerified;
            }
            else
            {
                logOnDataStorage.WebserviceUrl = null;
                logOnDataStorage.AppState = LoginAppState.Initial;
                LoginState = LoginState.CompanyRequest;
            }
        }

        /// <summary>
        /// The answer arrives through VerifyCompanyFinished, not through the returned task.
        /// </summary>
        public Task CompanyVerificationAsync(CancellationToken token)
        {
            LoginState = LoginState.CompanyVerification;
            return communicationService.VerifyCompanyAsync(logOnDataStorage.CompanyIdentification, logOnDataStorage.CompanyPin, token);
        }

        public override async Task StartAsync()
        {
            // Handlers are attached before the first state change below, so that change already
            // starts or stops synchronization.
            communicationService.LogOnFinished += CommunicationServiceLogonFinished;
            communicationService.VerifyCompanyFinished += CommunicationServiceVerifyCompanyFinished;
            LoginStateChanged += InternalLoginStateChanged;

            alarmProvider.CreateTimer(TimerCallback, LogOnPorcessTag, null);

            dataSynchronization.SynchronizationOccured += DataSynchronizationOnSynchronizationOccured;
            dataSynchronization.SynchronizationFailed += DataSynchronizationOnSynchronizationFailed;

            forceLogin = false;
            // A stored stage past Initial means the company was verified, so its URL is applied
            // before any request.
            if (logOnDataStorage.AppState != LoginAppState.Initial)
            {
                communicationService.SetWebServiceUrl(logOnDataStorage.WebserviceUrl);
            }

            // A live session with a completed vehicle log-on resumes as LoggedIn without
            // contacting the service.
            if (!string.IsNullOrWhiteSpace(context.SessionId) && logOnDataStorage.AppState == LoginAppState.VehicleDataProvided)
            {
                LoginState = LoginState.LoggedIn;
            }
            else
            {
                switch (logOnDataStorage.AppState)
                {
                    case LoginAppState.VehicleDataProvided:
                        // Moves off the initial LoginRequest first; otherwise LoginAsync would
                        // return without sending.
                        LoginState = LoginState.RemoteLoginRequest;
                        await LoginAsync(true, false, CancellationToken.None);
                        break;
                    case LoginAppState.CompanyDataProvided:
                        LoginState = LoginState.CompanyVerified;
                        break;
                    case LoginAppState.Initial:
                        LoginState = LoginState.CompanyRequest;
                        break;
                    default:
                        log.Error(string.Format("Unknown state {0}", logOnDataStorage.AppState));
                        // An unrecognised stored stage is reset, so the next start asks for the
                        // company.
                        LoginState = LoginState.CompanyDisabled;
                        logOnDataStorage.AppState = LoginAppState.Initial;
                        break;
                }
            }
        }

        public override void Halt()
        {
            communicationService.LogOnFinished -= CommunicationServiceLogonFinished;
            communicationService.VerifyCompanyFinished -= CommunicationServiceVerifyCompanyFinished;
            LoginStateChanged -= InternalLoginStateChanged;

            dataSynchronization.SynchronizationOccured -= DataSynchronizationOnSynchronizationOccured;
            dataSynchronization.SynchronizationFailed -= DataSynchronizationOnSynchronizationFailed;

            alarmProvider.RelaseTimer(LogOnPorcessTag);
            // Clearing the event after unsubscribing means the final SynchronizationStopped change
            // reaches no subscriber.
            LoginStateChanged = null;
            LoginState = LoginState.SynchronizationStopped;
        }

        protected void OnLoginStateChanged()
        {
            AdvancedEventHandler.PostEvent(LoginStateChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the alarm provider; it retries only while a relogin is pending, using the last
        /// force flag.
        /// </summary>
        private async void TimerCallback(CancellationToken cancellationToken)
        {
            if (reloginMode)
            {
                await LoginAsync(true, forceLogin, CancellationToken.None);
            }
        }

        private void CommunicationServiceVerifyCompanyFinished(object sender, LogOnFinishedEventArgs e)
        {
            switch (e.Result)
            {
                case LogOnResult.Success:
                    // The URL from the verification is stored and applied before the state change,
                    // so handlers reacting to CompanyVerified already use it.
                    logOnDataStorage.WebserviceUrl = e.WebserviceUrl;
                    logOnDataStorage.AppState = LoginAppState.CompanyDataProvided;
                    communicationService.SetWebServiceUrl(logOnDataStorage.WebserviceUrl);
                    LoginState = LoginState.CompanyVerified;
                    break;
                case LogOnResult.CompanyDisabled:
                    LoginState = LoginState.CompanyDisabled;
                    break;
                case LogOnResult.NoInternetCommunication:
                    // Offline clears the URL in the communication service only; the stored URL
                    // stays for the next start.
                    communicationService.SetWebServiceUrl(null);
                    LoginState = LoginState.Offline;
                    break;
                default:
                    log.Error(string.Format("InternetCommunicationVerifyCompanyFinished incorrect state {0}", e.Result));
                    LoginState = LoginState.Offline;
                    break;
            }
        }

        private void CommunicationServiceLogonFinished(object sender, LogOnFinishedEventArgs e)
        {
            switch (e.Result)
            {
                // Recording VehicleDataProvided lets the next start resume the session.
                case LogOnResult.Success:
                    LoginState = LoginState.LoggedIn;
                    logOnDataStorage.AppState = LoginAppState.VehicleDataProvided;
                    break;
                case LogOnResult.NoInternetCommunication:
                    LoginState = LoginState.NotLoggedInOffline;
                    break;
                case LogOnResult.RequestNotCompletedYet:
                    LoginState = LoginState.RequestNotCompleted;
                    // A request that is not yet complete drops a stored vehicle stage back, so the
                    // next start asks for vehicle data again.
                    if (logOnDataStorage.AppState == LoginAppState.VehicleDataProvided)
                    {
                        logOnDataStorage.AppState = LoginAppState.CompanyDataProvided;
                    }
                    break;
                case LogOnResult.SetupNotCompleted:
                    LoginState = LoginState.NotSetup;
                    // Same drop-back as above for an incomplete setup.
                    if (logOnDataStorage.AppState == LoginAppState.VehicleDataProvided)
                    {
                        logOnDataStorage.AppState = LoginAppState.CompanyDataProvided;
                    }
                    break;
                case LogOnResult.CompanyDisabled:
                    // A disabled company forgets the URL in the communication service and resets
                    // the stored stage to Initial.
                    communicationService.SetWebServiceUrl(null);
                    LoginState = LoginState.CompanyDisabled;
                    logOnDataStorage.AppState = LoginAppState.Initial;
                    break;
                // Each "wrong" result clears only the rejected field and keeps the result for the
                // screen (both before the state: its change is handled on other threads, which read them).
                // Clearing it keeps that value out of the next Save.
                case LogOnResult.WrongVehicle:
                    LoginResult = e.Result;
                    logOnDataStorage.VehicleIdentification = string.Empty;
                    LoginState = LoginState.VehicleNotAssigned;
                    break;
                case LogOnResult.WrongDriver:
                    LoginResult = e.Result;
                    logOnDataStorage.DriverIdentification = string.Empty;
                    LoginState = LoginState.VehicleNotAssigned;
                    break;
                case LogOnResult.WrongVehiclePin:
                    LoginResult = e.Result;
                    logOnDataStorage.VehiclePin = -1;
                    LoginState = LoginState.VehicleNotAssigned;
                    break;
                default:
                    LoginResult = e.Result;
                    LoginState = LoginState.VehicleNotAssigned;
                    break;
            }

            // Only an offline result during relogin keeps retrying every ten minutes; any other
            // outcome pushes the timer out with a MaxValue due time.
            if (LoginState == LoginState.NotLoggedInOffline && reloginMode)
            {
                alarmProvider.StartTimer(LogOnPorcessTag, retryPeriod, retryPeriod);
            }
            else
            {
                alarmProvider.StartTimer(LogOnPorcessTag, TimeSpan.MaxValue, TimeSpan.Zero);
            }

            // Releases the wake lock taken in LoginAsync.
            alarmProvider.WakeUnlock(LogOnPorcessTag);
        }

        private void DataSynchronizationOnSynchronizationOccured(object sender, EventArgs e)
        {
            // After a successful synchronization, the next failure checks the session with the
            // service at once.
            loginCheck = DateTime.MinValue;

            // Recovery from offline promotes the state back to LoggedIn, which restarts
            // synchronization through the state handler.
            if (LoginState == LoginState.LoggedInOffline)
            {
                LoginState = LoginState.LoggedIn;
            }
        }

        private async void DataSynchronizationOnSynchronizationFailed(object sender, EventArgs e)
        {
            log.Debug("DataSynchronizationOnSynchronizationFailed " + context.SessionId);
            // A relogin is sent only when the session check fails while LoggedIn;
            // CheckSessionAsync already returns false in other states, so relogin is false then.
            if (!await CheckSessionAsync())
            {
                var relogin = LoginState == LoginState.LoggedIn;
                log.Debug(string.Format("DataSynchronizationOnSynchronizationFailed LoginState {0} relogin {1}", LoginState, relogin));
                if (relogin)
                {
                    await LoginAsync(true, false, CancellationToken.None);
                }
            }
        }

        private async Task<bool> CheckSessionAsync()
        {
            if (LoginState != LoginState.LoggedIn)
            {
                return false;
            }

            // Throttled: within one minute of the last recorded check, the session is assumed
            // valid and true is returned without a call. For example, with a check recorded at
            // 10:00:00, a failure at 10:00:40 returns true at once.
            if (loginCheck < DateTime.Now.AddMinutes(-1))
            {
                log.Debug("DataSynchronizationSynchronizationFailed LoggedInAsync " + context.SessionId);
                try
                {
                    alarmProvider.WakeLock("LoggedInAsync");
                    var result = await communicationService.LoggedInAsync(context.SessionId, CancellationToken.None);
                    log.Debug(string.Format("LoggedInAsync res {0}", result));
                    return result;
                }
                catch (Exception ex)
                {
                    log.Debug(ex);
                }
                finally
                {
                    alarmProvider.WakeUnlock("LoggedInAsync");
                }

                loginCheck = DateTime.Now;
            }

            return true;
        }

        private void InternalLoginStateChanged(object sender, EventArgs eventArgs)
        {
            // Both logged-in states start synchronization and mark the stored stage as
            // VehicleDataProvided; every other state stops synchronization.
            if (LoginState == LoginState.LoggedInOffline || LoginState == LoginState.LoggedIn)
            {
                dataSynchronization.StartDataSynchronization();
                logOnDataStorage.AppState = LoginAppState.VehicleDataProvided;
            }
            else
            {
                dataSynchronization.StopDataSynchronization();
            }
        }
    }
}
