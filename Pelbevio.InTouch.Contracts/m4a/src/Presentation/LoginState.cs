namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the state of the log on process
    /// </summary>
    public enum LoginState
    {
        /// <summary>
        /// No login information existing.
        /// </summary>
        NoLoginData,

        /// <summary>
        /// There is pre-loaded company data existing.
        /// </summary>
        CompanyDataAvailable,

        /// <summary>
        /// Company verification in progress
        /// </summary>
        CompanyVerificationInProgress,

        /// <summary>
        /// Company verified
        /// </summary>
        CompanyVerified,

        /// <summary>
        /// Company not verified
        /// </summary>
        CompanyNotVerified,

        /// <summary>
        /// There is pre-loaded driver data existing.
        /// </summary>
        DriverDataAvailable,

        /// <summary>
        /// A login is in progress.
        /// </summary>
        LoginInProgress,

        /// <summary>
        /// There was a connection problem while doing the company verification.
        /// </summary>
        CompanyVerificationConnectionError,

        /// <summary>
        /// There was a connection problem while doing the login.
        /// </summary>
        LoginConnectionError,

        /// <summary>
        /// Some of entered data (not connection) is wrong.
        /// </summary>
        InvalidData,

        /// <summary>
        /// Login complete.
        /// </summary>
        LogedIn,

        /// <summary>
        /// Login complete but no connection.
        /// </summary>
        Disconnected,

        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown,

        /// <summary>
        /// Driver is already logged in on another device.
        /// </summary>
        DuplicatedDriverLogin,

        /// <summary>
        /// Vehicle is already logged in on another device.
        /// </summary>
        DuplicatedVehicleLogin,
        // The names the engine, the splash and the logon screen read for the states above.
        LoggedIn = LogedIn,
        AuthenticationSuccessful = LogedIn,
        WaitForFinishWindow = LogedIn,
        EnterPin = NoLoginData,
        NonExistingLogin = NoLoginData,
        CheckCompanyCredentials = CompanyVerificationInProgress,
        CheckPassword = CompanyVerified,
        ReadyForVehicleSelection = CompanyVerified,
        CheckCredentials = LoginInProgress,
        VehicleSelecting = LoginInProgress,
        LogInFailed = InvalidData,
        VehicleSelectionFailed = InvalidData,
        CommunicationReady = LoginConnectionError,
        ConnectionFailedWithLocalData = LoginConnectionError,
        ConnectionWithoutLocalData = CompanyVerificationConnectionError,

        // The session is gone (logged out on the server or the service halted); the stored login is kept.
        LoggedOut = 15,
        Inactive = LoggedOut,
        Error,
        Started,
        Successful,
        DataRequestStarted,
        DataRequestFailed,
        SynchronizationStarted,
        SynchronizationFailed,
        AuthentificationFailed,
        LogOnAllowed,
        NoInternetData,
        EnterEmail,
        EnterNewPassword,
        WaitForFinishWindowGpsAcquired,
        VehicleNotOnTrip,
        VehicleOnMultipleTrips,
        // The names the service's notification reads (012 InTouchService.UpdateLoginState).
        LogedOut = LoggedOut,
        WrongCred = InvalidData,
        WrongDep = CompanyNotVerified,
        InProgress = LoginInProgress,
        NoInternetConnection = CompanyVerificationConnectionError,
        InternetConnectionFailed = LoginConnectionError,
        Delete = 31,
        GpsNotActive,
        OldVersion,
        PollingCommunicationError,
        ServerBusy,
        LogedInUpdating,
        LogedOutUpdating,
    }
}
