using Pelbevio.InTouch.InTouchService.Contracts;
using System;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// The web service calls used for login, company verification and session checks. LoginAdvAsync
    /// and CheckDuplicatedLoginAsync return raw strings that the caller must parse.
    /// </summary>
    public interface IMobileServiceEx : IMobileService
    {
        /// <summary>
        /// Advanced version of LoginAsync method to include driver pin. This method is thread safe.
        /// </summary>
        /// <param name="company"></param>
        /// <param name="companyPin"></param>
        /// <param name="vehicleLogin"></param>
        /// <param name="driverLogin"></param>
        /// <param name="vehiclePin"></param>
        /// <param name="device"></param>
        /// <param name="sim"></param>
        /// <param name="version"></param>
        /// <param name="forceLogin"></param>
        /// <returns></returns>
        Task<string> LoginAdvAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, string sim, string version, bool forceLogin);

        /// <summary>
        /// Calls the web service to verify company.
        /// </summary>
        /// <returns>The task containing VerifyCompanyResult</returns>
        Task<Tuple<bool, string>> VerifyCompanyAsync(int company, int companyPin);

        /// <summary>
        /// Logouts the session asynchronous.
        /// </summary>
        /// <returns>true if logout was successfull.</returns>
        Task<bool> LogoutSessionAsync(string session);

        /// <summary>
        /// Logins the callbak asynchronous.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>true if login is still active</returns>
        Task<bool> LoggedInAsync(string session);

        /// <summary>
        /// Calls the web service's method to check if the vehicle/driver are already logged in.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="companyPin"></param>
        /// <param name="vehicleLogin"></param>
        /// <param name="driverLogin"></param>
        /// <param name="vehiclePin"></param>
        /// <param name="device"></param>
        /// <returns>
        /// The result of the check.
        /// </returns>
        Task<string> CheckDuplicatedLoginAsync(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device);

        /// <summary>
        /// Gets the company specific client URL from the company config webservice.
        /// </summary>
        /// <param name="company">The Company ID</param>
        /// <returns>The company specific URL</returns>
        Task<string> GetClientUrlAsync(int company);
    }

    /// <summary>
    /// Builds the service client. WebServiceUrl can be changed so that later clients point at a
    /// company-specific address.
    /// </summary>
    public interface IMobileServiceFactory
    {
        IMobileServiceEx GetWebservice();

        string WebServiceUrl { get; set; }
    }
}
