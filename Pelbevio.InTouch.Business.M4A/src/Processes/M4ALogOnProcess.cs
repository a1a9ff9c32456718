using System;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using LogOnResult = Pelbevio.InTouch.Contracts.LogOnResult;

namespace Pelbevio.InTouch.Business.M4A.Processes
{
    /// <summary>
    /// The logon of the M4A app: the company is verified first (its id and PIN), then vehicle and driver log
    /// in; the server's answers arrive through the internet communication's events and move the state on.
    /// A refused step keeps its result in LoginResult; a lost session (LoggedOut) keeps the login data, so
    /// the engine can log in again with LoginRequest(true).
    /// </summary>
    public class M4ALogOnProcess : IM4ALogOnProcess
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(M4ALogOnProcess));

        private readonly IInternetCommunication communication;

        private readonly IApplicationInfoProvider applicationInfoProvider;

        private readonly IDatabase database;

        public M4ALogOnProcess(IInternetCommunication communication, IApplicationInfoProvider applicationInfoProvider, IDatabase database = null)
        {
            this.communication = communication;
            this.applicationInfoProvider = applicationInfoProvider;
            this.database = database;
            this.ClearCompany();
            this.communication.VerifyCompanyFinished += this.CommunicationVerifyCompanyFinished;
            this.communication.LogOnFinished += this.CommunicationLogOnFinished;
            this.communication.SessionExpired += this.CommunicationSessionExpired;
            this.LoginState = this.communication.LoggedIn ? LoginState.LogedIn : LoginState.NoLoginData;
        }

        public event EventHandler LoginStateChanged;

        public LogOnResult LoginResult { get; private set; }

        public LoginState LoginState { get; private set; }

        public int CompanyIdentification { get; private set; }

        public int CompanyPin { get; private set; }

        public string VehicleIdentification { get; private set; }

        public string DriverIdentification { get; private set; }

        public int VehiclePin { get; private set; }

        public bool ForceLogin { get; private set; }

        public bool ReassociateCompany => this.communication.AccessConfiguration()?.ReassociateCompany ?? false;

        public void CompanyVerificationRequest(int companyId, int companyPin)
        {
            this.CompanyIdentification = companyId;
            this.CompanyPin = companyPin;
            this.SetState(LoginState.CompanyVerificationInProgress);
            this.communication.BeginVerifyCompany(companyId, companyPin);
        }

        public void LoginRequest(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, bool forceLogin = true)
        {
            this.CompanyIdentification = companyId;
            this.CompanyPin = companyPin;
            this.VehicleIdentification = vehicleLogin;
            this.DriverIdentification = driverLogin;
            this.VehiclePin = vehiclePin;
            this.ForceLogin = forceLogin;
            this.SetState(LoginState.LoginInProgress);
            this.communication.BeginLogOn(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, this.applicationInfoProvider?.DeviceId, string.Empty, this.applicationInfoProvider?.ApplicationVersion, forceLogin);
        }

        /// <summary>
        /// Logs in again with the data of the last login; a retry takes over a session the server may
        /// still hold for this vehicle. Without vehicle data the company's login form is due, without
        /// company data its verification.
        /// </summary>
        public void LoginRequest(bool retry)
        {
            if (this.CompanyIdentification == -1)
            {
                this.SetState(LoginState.NoLoginData);
            }
            else if (string.IsNullOrEmpty(this.VehicleIdentification))
            {
                this.SetState(LoginState.CompanyVerified);
            }
            else
            {
                this.LoginRequest(this.CompanyIdentification, this.CompanyPin, this.VehicleIdentification, this.DriverIdentification, this.VehiclePin, retry);
            }
        }

        /// <summary>
        /// Application keeps the session and all data (the service halts); Vehicle ends the session and
        /// forgets vehicle and driver; Company and CompanyVerification also forget the company.
        /// </summary>
        public void LogOut(LogOutType logOutType)
        {
            log.DebugFormat("LogOut {0} {1}", logOutType, this.LoginState);
            if (logOutType == LogOutType.Application)
            {
                this.SetState(LoginState.LoggedOut);
                return;
            }

            if (this.communication.LoggedIn)
            {
                this.communication.LogOut();
            }

            this.KeepLoginData(false);

            this.VehicleIdentification = string.Empty;
            this.DriverIdentification = string.Empty;
            this.VehiclePin = -1;
            if (logOutType == LogOutType.Vehicle)
            {
                this.SetState(LoginState.CompanyVerified);
            }
            else
            {
                this.ClearCompany();
                this.SetState(LoginState.NoLoginData);
            }
        }

        private void CommunicationVerifyCompanyFinished(object sender, LogOnFinishedEventArgs e)
        {
            this.LoginResult = e.Result;
            if (e.Result == LogOnResult.Ok)
            {
                // The answer names the company's own service address, if it has one.
                if (!string.IsNullOrEmpty(e.Properties))
                {
                    this.communication.SetWebServiceUrl(this.CompanyIdentification, e.Properties);
                }

                this.SetState(LoginState.CompanyVerified);
            }
            else if (e.Result == LogOnResult.Failed)
            {
                this.SetState(LoginState.CompanyVerificationConnectionError);
            }
            else
            {
                this.ClearCompany();
                this.SetState(LoginState.CompanyNotVerified);
            }
        }

        private void CommunicationLogOnFinished(object sender, LogOnFinishedEventArgs e)
        {
            this.LoginResult = e.Result;
            this.KeepLoginData(e.Result == LogOnResult.Ok);
            this.SetState(e.Result == LogOnResult.Ok ? LoginState.LogedIn : e.Result == LogOnResult.Failed ? LoginState.LoginConnectionError : LoginState.InvalidData);
        }

        /// <summary>
        /// The logged-in vehicle's login data is kept in the database's configuration, and removed at its logout;
        /// the driving status stores the driver's periods only while it is there.
        /// </summary>
        private void KeepLoginData(bool loggedIn)
        {
            var configurations = this.database?.ConfigurationSet;
            if (configurations == null)
            {
                return;
            }

            while (configurations.TryTake(out _))
            {
            }

            if (!loggedIn)
            {
                configurations.SaveAll();
                return;
            }

            var configuration = configurations.Create();
            configuration.CompanyLogOn = this.CompanyIdentification;
            configuration.CompanyPin = this.CompanyPin;
            configuration.VehicleLogOn = this.VehicleIdentification;
            configuration.UserLogOn = this.DriverIdentification;
            configuration.VehiclePin = this.VehiclePin;
            configuration.LoginState = LoginState.LogedIn;
            configurations.Add(configuration);
        }

        private void CommunicationSessionExpired(object sender, EventArgs e)
        {
            this.SetState(LoginState.LoggedOut);
        }

        private void ClearCompany()
        {
            this.CompanyIdentification = -1;
            this.CompanyPin = -1;
            this.VehiclePin = -1;
            this.VehicleIdentification = string.Empty;
            this.DriverIdentification = string.Empty;
        }

        private void SetState(LoginState state)
        {
            log.DebugFormat("LoginState {0} -> {1} ({2})", this.LoginState, state, this.LoginResult);
            this.LoginState = state;
            this.LoginStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
