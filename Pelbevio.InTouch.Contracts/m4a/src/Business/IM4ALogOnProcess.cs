using Pelbevio.InTouch.Contracts.Presentation;
using System;

namespace Pelbevio.InTouch.Contracts.Business
{
    /// <summary>
    /// Holds the current login state and session data. Listeners learn of any change through
    /// LoginStateChanged and then read the properties.
    /// </summary>
    public interface IM4ALogOnProcess
    {
        // Event triggered when there is any change in the login state
        event EventHandler LoginStateChanged;

        // Retrieves the current result of the login
        LogOnResult LoginResult { get; }

        // Retrieves the current state of the login
        LoginState LoginState { get; }

        // Company for which user currently have active session
        int CompanyIdentification { get; }

        // Company code for which user currently have active session
        int CompanyPin { get; }

        // Vehicle for which user currently have active session
        string VehicleIdentification { get; }

        // Driver for which user currently have active session
        string DriverIdentification { get; }

        // Vehicle pin for which user currently have active session
        int VehiclePin { get; }

        // Whether the login is forced
        bool ForceLogin { get; }

        // Whether we should reassociate the company after app restart.
        bool ReassociateCompany { get; }

        // Request login by passing existing company id and code
        void LoginRequest(bool retry);

        // Request for new login, company verification and association.
        void LoginRequest(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, bool forceLogin = true);

        /// <summary>
        /// The LogOutType value decides how much is logged out, from company down to company
        /// verification.
        /// </summary>
        void LogOut(LogOutType logOutType);

        void CompanyVerificationRequest(int companyId, int companyPin);
    }

    /// <summary>
    /// Levels of logout.
    /// </summary>
    public enum LogOutType
    {
        Company,
        Vehicle,
        Application,
        CompanyVerification,
        // The names the menu, the logon screen and the engine ask for.
        BackToCompany = CompanyVerification,
        CompletelyLogOut = Vehicle,
        RemoveCompanyData = Company,
        DsNotAvailable = Application,
    }
}
