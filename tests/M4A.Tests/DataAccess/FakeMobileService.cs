using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts;

namespace M4A.Tests.DataAccess
{
    /// <summary>
    /// The fleet server's WCF service as the tests answer it: the logon calls answer what the test set and
    /// are recorded; other calls are not part of these tests.
    /// </summary>
    internal sealed class FakeMobileService : IMobileServiceEx, IMobileServiceFactory, IAlarmProvider, IMobileServiceProvider
    {
        public string DuplicateAnswer { get; set; } = string.Empty;

        public string LoginAnswer { get; set; }

        public int CompanyPin { get; set; }

        public string CompanyUrl { get; set; }

        public List<string> Calls { get; } = new List<string>();

        public string WebServiceUrl { get; set; }

        public IMobileServiceEx GetWebservice() => this;

        public Task<string> CheckDuplicatedLoginAsync(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device)
        {
            this.Calls.Add("CheckDuplicatedLogin " + vehicleLogin);
            return Task.FromResult(this.DuplicateAnswer);
        }

        public Task<string> LoginAdvAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, string sim, string version, bool forceLogin)
        {
            this.Calls.Add("LoginAdv " + vehicleLogin);
            return Task.FromResult(this.LoginAnswer);
        }

        public Task<string> GetClientUrlAsync(int company) => Task.FromResult<string>(null);

        public Task<Tuple<bool, string>> VerifyCompanyAsync(int company, int companyPin) => Task.FromResult(Tuple.Create(companyPin == this.CompanyPin, this.CompanyUrl));

        public Task<bool> LogoutSessionAsync(string session) => throw new NotSupportedException();

        public Task<bool> LoggedInAsync(string session) => throw new NotSupportedException();

        public bool SendGpsDatas(byte[] csvListCompressed) => throw new NotSupportedException();

        public bool SendDrivingPeriod(string session, DateTimeOffset timestamp, int status) => throw new NotSupportedException();

        public bool SendStationStatusAdv(string session, int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string serialized = null, string loadingUnitsExchange = null) => throw new NotSupportedException();

        public bool SendTourStatus(string session, int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData) => throw new NotSupportedException();

        public bool SendMessageStatus(string session, DateTimeOffset timestamp, int status, Guid guid, bool confirm) => throw new NotSupportedException();

        public bool SendMessage(string session, string text, DateTimeOffset timestamp, Guid guid) => throw new NotSupportedException();

        public bool SendPushNotificationToken(string sessionId, string token) => throw new NotSupportedException();

        public int GetModificationCounter(string session) => throw new NotSupportedException();

        public byte[] GetNewToursCompressed(string session, int modificationCounter) => throw new NotSupportedException();

        public int GetLastDrivingPeriod(string sessionStr, out DateTimeOffset sinceTime) => throw new NotSupportedException();

        public string AddFile(string session, Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid) => throw new NotSupportedException();

        public bool UploadFileFinished(string session, Guid guid, string url) => throw new NotSupportedException();

        public bool DeleteFile(string session, Guid guid) => throw new NotSupportedException();

        public bool ConnectivityTest() => throw new NotSupportedException();

        // The device's alarms and wake lock: nothing to wake here.
        public void CreateTimer(Action<CancellationToken> timerCallback, string tag, SynchronizationContext context, TimeSpan? maxExecutionTime = default)
        {
        }

        public void StartTimer(string tag, TimeSpan dueTime, TimeSpan period)
        {
        }

        public void RelaseTimer(string tag)
        {
        }

        public long ElapsedRealtime() => Environment.TickCount64;

        public void WakeLock(string tag)
        {
        }

        public void WakeUnlock(string tag)
        {
        }

        public bool IsHeld() => true;

        // No other services of the app's container take part.
        public object GetService(Type serviceType) => null;
    }
}
