using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// Company check, duplicate check and vehicle/driver log-on against the web service; each
    /// outcome is raised once as an event, after which the data access context holds the session.
    /// </summary>
    internal class LogOnCommunicationService : ILogOnCommunicationService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogOnCommunicationService));

        private readonly IMobileServiceFactory mobileServiceFactory;

        private readonly IDataAccessContext context;

        public LogOnCommunicationService(IMobileServiceFactory mobileServiceFactory, IDataAccessContext context)
        {
            this.mobileServiceFactory = mobileServiceFactory;
            this.context = context;
        }

        public event EventHandler<LogOnFinishedEventArgs> LogOnFinished;

        public event EventHandler<LogOnFinishedEventArgs> VerifyCompanyFinished;

        private IMobileService WebService => this.mobileServiceFactory.WebService;

        public async Task VerifyCompanyAsync(int company, int companyPin, CancellationToken token)
        {
            LogOnFinishedEventArgs res;
            try
            {
                var (verified, url) = await this.WebService.LoginCompanyAsync(company, companyPin, token);
                if (verified)
                {
                    res = new LogOnFinishedEventArgs(LogOnResult.Success, url);
                }
                else
                {
                    // The client answers false both for a refusal and for no connection; a service
                    // that can be reached has refused the company.
                    var reachable = await this.WebService.ConnectivityTestAsync(token);
                    res = new LogOnFinishedEventArgs(reachable ? LogOnResult.CompanyDisabled : LogOnResult.NoInternetCommunication, string.Empty);
                }
            }
            catch (Exception ex)
            {
                log.Warn($"VerifyCompany failed {ExceptionUtils.FlattenException(ex)}");
                res = new LogOnFinishedEventArgs(LogOnResult.NoInternetCommunication, string.Empty);
            }

            log.Debug($"VerifyCompany {company} result {res.Result}");
            this.VerifyCompanyFinished?.Invoke(this, res);
        }

        public async Task LogOnAsync(InTouchLoginDto login, CancellationToken token)
        {
            LogOnResult res;
            try
            {
                // ForceLogin skips the duplicate check; the server then takes over an existing session.
                var duplicate = login.ForceLogin ? string.Empty : await this.WebService.CheckDuplicatedLoginAsync(login, token);
                if (!string.IsNullOrEmpty(duplicate))
                {
                    // Told apart only by the text naming the vehicle; any other text is the driver.
                    res = duplicate.Contains("Vehicle") ? LogOnResult.DuplicatedVehicleLogin : LogOnResult.DuplicatedDriverLogin;
                    log.Warn($"LogOn duplicated login {duplicate}");
                }
                else
                {
                    // The answer is the session id, or the name of a LogOnResult on refusal.
                    var sessionId = await this.WebService.LoginAsync(login, token);
                    if (string.IsNullOrWhiteSpace(sessionId))
                    {
                        res = LogOnResult.UnknownError;
                    }
                    else if (Enum.IsDefined(typeof(LogOnResult), sessionId))
                    {
                        res = (LogOnResult)Enum.Parse(typeof(LogOnResult), sessionId);
                    }
                    else
                    {
                        this.context.Update(login.CompanyId, login.VehicleLogin, sessionId);
                        res = LogOnResult.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn($"LogOn failed {ExceptionUtils.FlattenException(ex)}");
                res = LogOnResult.NoInternetCommunication;
            }

            log.Debug($"LogOn {login.CompanyId}/{login.VehicleLogin}/{login.DriverLogin} result {res}");
            this.LogOnFinished?.Invoke(this, new LogOnFinishedEventArgs(res, this.mobileServiceFactory.WebServiceUrl));
        }

        public async Task LogOutAsync(string sessionId, CancellationToken token)
        {
            try
            {
                log.Debug($"LogOut {await this.WebService.LogoutSessionAsync(token)}");
            }
            catch (Exception ex)
            {
                // The local log-out goes on whether or not the server took it.
                log.Warn($"LogOut failed {ExceptionUtils.FlattenException(ex)}");
            }
        }

        public void SetWebServiceUrl(string url)
        {
            this.mobileServiceFactory.WebServiceUrl = url;
        }

        public Task<bool> LoggedInAsync(string session, CancellationToken token)
        {
            return this.WebService.LoggedInAsync(token);
        }
    }
}
