namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// The state of the login and application initialization.
    /// </summary>
    public enum LoginState
    {
        /// <summary>
        /// Enmpty or NULL.
        /// </summary>
        NoInit = -1,

        /// <summary>
        /// No login data are avalaible.
        /// </summary>
        NoLoginData,

        /// <summary>
        /// Company data available.
        /// </summary>
        CompanyDataAvailable,

        /// <summary>
        /// Company verification in progress.
        /// </summary>
        CompanyVerificationInProgress,

        /// <summary>
        /// An company was verified already.
        /// </summary>
        CompanyVerified,

        /// <summary>
        /// The company could not be verified.
        /// </summary>
        CompanyNotVerified,

        /// <summary>
        /// driver data are available.
        /// </summary>
        DriverDataAvailable,

        /// <summary>
        /// Login in progress.
        /// </summary>
        LoginInProgress,

        /// <summary>
        /// Login connection error.
        /// </summary>
        CompanyVerificationConnectionError,

        /// <summary>
        /// Login connection error.
        /// </summary>
        LoginConnectionError,

        /// <summary>
        /// Invalid data state, e.g. company was verified but company data was removed.
        /// </summary>
        InvalidData,

        /// <summary>
        /// Driver is logged in.
        /// </summary>
        LoggedIn,

        /// <summary>
        /// The login state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The driver is logged in on another device.
        /// </summary>
        DuplicatedDriverLogin,

        /// <summary>
        /// The vehicle is logged in on another device.
        /// </summary>
        DuplicatedVehicleLogin,

        /// <summary>
        /// The driver is logged in, but has finished all tours.
        /// </summary>
        LoggedInFinished,
        SynchronizationStopped,
        CompanyRequest,
        RequestNotCompleted,
        NotSetup,
        LoggedInOffline,
        WaitingForTransition,
        StartUp,
        Idle,
        Reconnected,
        ErrorWhileSetTourStatus,
        CompanyAborted,
        LoggedInVehicle,
        ServerExceptionOccurred,
        ServerNotFound,
        InternalBackendError,
        ConfigurationError,
        ApplicationIsBlocked,
        VehicleLocked,
        VehicleIsNotReady,
        AppVersionMismatch,
        MercuryCompanyDoesntHaveLicense,
        FormatedData,
        Password_NotMatchingPolicy,
        Password_HasNotInitiallyBeenChanged,
        Password_OutOfLifeCycle,
        Password_MinLifeTimeNotReached,
        Password_WasChangedByAdmin,
        Password_NotChanged,
        None = NoInit,
        NotLoggedIn = NoLoginData,
        CompanyVerification = CompanyVerificationInProgress,
        CheckServerVersion = CompanyVerificationInProgress,
        CompanyDisabled = CompanyNotVerified,
        CompanyLoginOrPasswordError = CompanyNotVerified,
        LoginCompanyFailed = CompanyNotVerified,
        RemoteLoginRequest = DriverDataAvailable,
        LoginRequest = LoginInProgress,
        Reconnect = LoginInProgress,
        Offline = CompanyVerificationConnectionError,
        CompanyServerFailure = CompanyVerificationConnectionError,
        NotLoggedInOffline = LoginConnectionError,
        LoginError = LoginConnectionError,
        VehicleNotAssigned = InvalidData,
        // Wrong vehicle, driver or PIN: App goes back to the vehicle login.
        MercuryNameOrPasswordWasWrong = InvalidData,
        LoginDriverNotLoggedOut = DuplicatedDriverLogin,
        LoginVehicleNotLoggedOut = DuplicatedVehicleLogin,
    }
}
