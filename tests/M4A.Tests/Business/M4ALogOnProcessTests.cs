/*
 * Runs the logon state machine over a communication layer whose server side is one object
 * answering as the test sets it. First a company check with a wrong PIN, then one with the right
 * PIN, then the vehicle and driver logon. The states raised along the way are collected in order.
 */
using System.Collections.Generic;
using M4A.Tests.DataAccess;
using Pelbevio.InTouch.Business.M4A.Processes;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Xunit;

namespace M4A.Tests.Business
{
    /// <summary>
    /// The logon state machine (002 M4ALogOnProcess) over the data layer's communication and the server.
    /// </summary>
    public class M4ALogOnProcessTests
    {
        [Fact]
        public void The_company_is_verified_before_vehicle_and_driver_log_in()
        {
            // Verification succeeds only for PIN 1234; the login answer becomes the session.
            var server = new FakeMobileService { CompanyPin = 1234, CompanyUrl = "https://company.example/MobileService.svc", LoginAnswer = "session-1" };
            var communication = new InternetCommunicationDatabaseLoggerProxy(server, new DataAccessContext(), null, server, server, null, null);
            var process = new M4ALogOnProcess(communication, null);
            var states = new List<LoginState>();
            // Records the process's state at each change, in the order they happen.
            process.LoginStateChanged += (s, e) => states.Add(process.LoginState);

            // A wrong PIN sends the driver back to the company's entry, with the reason.
            process.CompanyVerificationRequest(4711, 9999);
            Assert.Equal(new[] { LoginState.CheckCompanyCredentials, LoginState.CompanyNotVerified }, states);
            // A failed verification leaves the company identification at -1.
            Assert.Equal((LogOnResult.InvalidPin, -1), (process.LoginResult, process.CompanyIdentification));

            states.Clear();
            process.CompanyVerificationRequest(4711, 1234);
            Assert.Equal(new[] { LoginState.CheckCompanyCredentials, LoginState.CheckPassword }, states);
            // The URL returned by verification becomes the service factory's address.
            Assert.Equal("https://company.example/MobileService.svc", server.WebServiceUrl);

            states.Clear();
            process.LoginRequest(4711, 1234, "T1", "D100", 1111);
            Assert.Equal(new[] { LoginState.CheckCredentials, LoginState.LoggedIn }, states);
            Assert.True(communication.LoggedIn);
        }
    }
}
