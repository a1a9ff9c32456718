namespace Pelbevio.InTouch.Contracts
{
    /// <summary>
    /// Outcome of a login. Succeeded is the first member, so a default value reads as success. The
    /// two Duplicated values mean another session already holds the driver or vehicle.
    /// </summary>
    public enum LogOnResult
    {
        /// <summary>
        /// Success.
        /// </summary>
        Succeeded,

        /// <summary>
        /// Unknown or bad company was provided on client side.
        /// </summary>
        BadCompany,

        /// <summary>
        /// Unknown vehicle login
        /// </summary>
        UnknownVehicle,

        /// <summary>
        /// Incorrect vehicle PIN.
        /// </summary>
        IncorrectVehicleLogin,

        /// <summary>
        /// Unknown driver login
        /// </summary>
        UnknownDriver,

        /// <summary>
        /// Unknown or unreachable error on server side.
        /// </summary>
        UnknownError,

        /// <summary>
        /// The driver is already logged-in on a different vehicle.
        /// </summary>
        DuplicatedDriverLogin,

        /// <summary>
        /// The vehicle is already logged-in with a different driver.
        /// </summary>
        DuplicatedVehicleLogin,
        Ok = Succeeded,
        Success = Succeeded,

        // The company id and PIN do not match.
        InvalidPin = BadCompany,

        // No answer of the server (no connection, timeout).
        Failed = 8,
        InternetConnectionMissing,
        LogOnAllowed,
        CarloNoTrip,
        CarloMultipleTrips,
        // The names the logon fragments read (012).
        CompanyInvalid = BadCompany,
        ConnectionError = InternetConnectionMissing,
        DuplicateDriverLogin = DuplicatedDriverLogin,
        DuplicateVehicleLogin = DuplicatedVehicleLogin,
    }
}
