/*
 * Runs the app's data layer from TestPlatform against a local server host. It logs in through
 * ILogOnProcess, then polls the platform's repositories and the host's recorded requests.
 * LogInAsync sets the server URL before any verification call and tries the vehicle step only
 * after the company is verified, so a wrong PIN stops at the company state. WaitForAsync polls
 * because tours and status uploads arrive asynchronously.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.Tests.Data;
using InTouchServer;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Xunit;

namespace InTouch.Tests.Server
{
    /// <summary>
    /// The app's data layer, built as the app builds it, against the running server replacement.
    /// </summary>
    public class LogOnAndSynchronizationTests
    {
        [Fact]
        public async Task CompanyThenVehicleLoginReachesLoggedInAndDownloadsTheTours()
        {
            using var host = InTouchServerHost.Start("http://127.0.0.1:0");
            using var platform = new TestPlatform();

            var process = await LogInAsync(platform, host, 1234);

            Assert.Equal(LoginState.LoggedIn, process.LoginState);
            // The probe returns null until the session's vehicle has at least one tour, which
            // keeps WaitForAsync polling; the materialised list becomes the result.
            var tours = await WaitForAsync(() => platform.Resolve<IDataRepository>().VehicleSession?.Vehicle.Tours.ToList() is { Count: > 0 } t ? t : null);
            lock (host.State)
            {
                // The downloaded tours must match the T1 vehicle's tours on the host id by id, in
                // the same order.
                Assert.Equal(host.State.Companies[0].Vehicles.Single(v => v.Login == "T1").Tours.Select(t => t.Id), tours.Select(t => t.Id));
            }
        }

        [Fact]
        public async Task AWrongCompanyPinGivesTheCompanyErrorState()
        {
            using var host = InTouchServerHost.Start("http://127.0.0.1:0");
            using var platform = new TestPlatform();

            // 4321 is not the PIN 1234 that the other tests log in with, so verification fails and
            // LogInAsync skips the vehicle step.
            var process = await LogInAsync(platform, host, 4321);

            Assert.Equal(LoginState.CompanyDisabled, process.LoginState);
        }

        [Fact]
        public async Task AStopStatusSetThroughTheTourRepositoryReachesTheServer()
        {
            using var host = InTouchServerHost.Start("http://127.0.0.1:0");
            using var platform = new TestPlatform();
            await LogInAsync(platform, host, 1234);
            var repository = platform.Resolve<ITourDataRepository>();
            // Returns null, and so keeps polling, until the first tour with at least one station
            // is present.
            var station = await WaitForAsync(() => repository.AccessTourData().FirstOrDefault()?.Stations.FirstOrDefault());

            await repository.SetStationStatusAsync(station, StationStatus.Arrived, null, false, false);

            var sent = await WaitForAsync(() =>
            {
                lock (host.State)
                {
                    // Bodies on this route are cast to StationStatusDto; FirstOrDefault gives null
                    // until one arrives, so the polling continues.
                    return host.State.Received.Where(r => r.Route == Routes.SendStationStatus).Select(r => (StationStatusDto)r.Body).FirstOrDefault();
                }
            });
            Assert.Equal((station.Id, StationStatus.Arrived), (sent.StationId, sent.Status));
        }

        /// <summary>
        /// The steps of the log-on pages: company and PIN, then vehicle, PIN and driver; the second
        /// step only once the company is verified.
        /// </summary>
        private static async Task<ILogOnProcess> LogInAsync(TestPlatform platform, InTouchServerHost host, int companyPin)
        {
            await platform.StartAppAsync();
            // Set after the app starts and before verification, so the log-on calls go to the test
            // host.
            platform.Resolve<IMobileServiceFactory>().WebServiceUrl = host.Url;
            var logOnData = platform.Resolve<ILogOnDataStorage>();
            var process = platform.Resolve<ILogOnProcess>();
            // 4711 is the company the tests log in to, and the caller's PIN decides whether
            // verification passes.
            logOnData.CompanyIdentification = 4711;
            logOnData.CompanyPin = companyPin;
            await process.CompanyVerificationAsync(CancellationToken.None);
            if (process.LoginState == LoginState.CompanyVerified)
            {
                logOnData.VehicleIdentification = "T1";
                logOnData.VehiclePin = 1111;
                logOnData.DriverIdentification = "D100";
                await process.LoginAsync(false, false, CancellationToken.None);
            }

            return process;
        }

        private static async Task<T> WaitForAsync<T>(Func<T> probe) where T : class
        {
            var watch = Stopwatch.StartNew();
            T result;
            // The probe runs again every 200 ms; after 90 seconds a null result throws
            // TimeoutException, while a value found on the last try is still returned.
            while ((result = probe()) == null && watch.Elapsed < TimeSpan.FromSeconds(90))
            {
                await Task.Delay(200);
            }

            return result ?? throw new TimeoutException();
        }
    }
}
