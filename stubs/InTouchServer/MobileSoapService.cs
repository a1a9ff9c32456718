// Replacement of the older fleet server that the M4A app (012) calls: the WCF service of 003's
// IMobileService (BasicHttpBinding SOAP 1.1, DataContractSerializer), served with SoapCore on the same
// state as the REST routes, so both apps see the seed's companies, vehicles, tours and messages.
using System;
using System.Linq;
using System.ServiceModel;
using Microsoft.AspNetCore.Http;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;

namespace InTouchServer
{
    /// <summary>The operations as the app's client names them (actions http://intouch.pelbevio.example/IMobileService/Op).</summary>
    [ServiceContract(Namespace = "http://intouch.pelbevio.example/")]
    public interface IMobileService
    {
        [OperationContract]
        bool SendGpsDatas(byte[] csvListCompressed);

        [OperationContract]
        bool SendDrivingPeriod(string session, DateTimeOffset timestamp, int status);

        [OperationContract]
        bool SendStationStatusAdv(string session, int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange);

        [OperationContract]
        bool SendTourStatus(string session, int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData);

        [OperationContract]
        bool SendMessageStatus(string sessionStr, DateTimeOffset timestamp, int status, Guid guid, bool confirm);

        [OperationContract]
        bool SendMessage(string sessionStr, string text, DateTimeOffset timestamp, Guid guid);

        [OperationContract]
        int GetModificationCounter(string session);

        [OperationContract]
        byte[] GetNewToursCompressed(string session, int modificationCounter);

        [OperationContract]
        bool LoggedIn(string session);

        [OperationContract]
        string LoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin);

        [OperationContract]
        bool VerifyCompany(int company, int companyPin, out string url);

        [OperationContract]
        string GetClientUrl(int company);

        [OperationContract]
        bool LogoutSession(string session);

        [OperationContract]
        string CheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device);

        [OperationContract]
        int GetLastDrivingPeriod(string sessionStr, out DateTimeOffset sinceTime);

        [OperationContract]
        string AddFile(string session, Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid);

        [OperationContract]
        bool UploadFileFinished(string session, Guid guid, string url);

        [OperationContract]
        bool DeleteFile(string session, Guid guid);

        [OperationContract]
        bool ConnectivityTest();

        [OperationContract]
        bool SendPushNotificationToken(string session, string token);
    }

    /// <summary>
    /// Each operation locks the state as the REST routes do. An unknown or ended session is a fault, as the REST
    /// routes answer 401: the app's pass fails and its LoggedIn check (false) ends the session.
    /// </summary>
    public sealed class MobileSoapService : IMobileService
    {
        /// <summary>The service's path; the app takes only addresses that name its service version 257_1.</summary>
        public const string Path = "/intouchMobileWcf257_1/MobileService.svc";

        private readonly InTouchServerHost host;
        private readonly IHttpContextAccessor http;

        public MobileSoapService(InTouchServerHost host, IHttpContextAccessor http)
        {
            this.host = host;
            this.http = http;
        }

        private ServerState State => host.State;

        /// <summary>This service's address as the app reached it, which GetClientUrl and VerifyCompany hand out.</summary>
        private string Url => $"{http.HttpContext.Request.Scheme}://{http.HttpContext.Request.Host}{Path}";

        public bool ConnectivityTest() => true;

        public string GetClientUrl(int company) => Locked(() => State.Companies.Any(c => c.CompanyId == company) ? Url : null);

        public bool VerifyCompany(int company, int companyPin, out string url)
        {
            var verified = Locked(() => State.VerifyCompany(company, companyPin));
            url = verified ? Url : null;
            return verified;
        }

        public string CheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device) =>
            Locked(() => State.CheckDuplicatedLogin(companyId, vehicleLogin, driverLogin, device));

        // The session's device is the one CheckDuplicatedLogin is asked about: the app's device id.
        public string LoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin) =>
            Locked(() => State.Login(new InTouchLoginDto
            {
                CompanyId = company,
                CompanyPin = companyPin,
                VehicleLogin = vehicleLogin,
                DriverLogin = driverLogin,
                VehiclePin = vehiclePin,
                DeviceId = deviceId,
                SimId = deviceId,
                Version = version,
                ForceLogin = forceLogin,
            }));

        public bool LoggedIn(string session) => Locked(() => State.FindSession(session) != null);

        public bool LogoutSession(string session) => InSession(session, State.Logout);

        public int GetModificationCounter(string session) => InSession(session, s => s.Vehicle.ModificationCounter ?? 0);

        public byte[] GetNewToursCompressed(string session, int modificationCounter)
        {
            host.EnsureBlobContainers();
            return InSession(session, s =>
            {
                // The company's other address the app moves to is this service's.
                s.Vehicle.Company.AlternativeClientUrl = Url;
                // The older app parses its blob storage as a connection string (CloudStorageAccount.Parse): the
                // blob endpoint with its SAS, in the form that names both.
                var storage = s.Vehicle.Company.ConnectionString;
                var connectionString = s.Vehicle.Company.GetType().GetProperty(nameof(s.Vehicle.Company.ConnectionString));
                if (Uri.TryCreate(storage, UriKind.Absolute, out var endpoint))
                {
                    connectionString.SetValue(s.Vehicle.Company, $"BlobEndpoint={endpoint.GetLeftPart(UriPartial.Path)};SharedAccessSignature={endpoint.Query.TrimStart('?')}");
                }

                try
                {
                    return State.GetSession(s, null);
                }
                finally
                {
                    connectionString.SetValue(s.Vehicle.Company, storage);
                }
            });
        }

        public int GetLastDrivingPeriod(string sessionStr, out DateTimeOffset sinceTime)
        {
            var last = InSession(sessionStr, State.GetLastDrivingPeriod);
            sinceTime = last.Timestamp;
            return (int)last.Status;
        }

        public bool SendDrivingPeriod(string session, DateTimeOffset timestamp, int status) =>
            InSession(session, s => State.SendDrivingPeriod(s, new DrivingPeriodDto { Timestamp = timestamp, Status = (DrivingState)status }));

        public bool SendGpsDatas(byte[] csvListCompressed)
        {
            // The points name their sessions; each goes to its own.
            var points = InTouchServerHost.ParseGps(csvListCompressed);
            return Locked(() =>
            {
                foreach (var group in points.GroupBy(p => p.SessionId))
                {
                    var s = State.FindSession(group.Key) ?? throw new FaultException("Unknown session");
                    State.SendGpsData(s, group.ToList());
                }

                return true;
            });
        }

        public bool SendTourStatus(string session, int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData) =>
            InSession(session, s => State.SendTourStatus(s, new TourStatusDto
            {
                TourId = tour,
                Timestamp = timestamp,
                DetailXml = detailXml,
                Status = (TourStatus)status,
                Confirmed = confirm,
                CustomData = customData,
            }));

        public bool SendStationStatusAdv(string session, int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange) =>
            InSession(session, s => State.SendStationStatus(s, new StationStatusDto
            {
                Tour = tour,
                StationId = station,
                Timestamp = timestamp,
                Status = (StationStatus)status,
                DetailXml = detailXml,
                Wab1 = wab1,
                Wab2 = wab2,
                Checklist = checklist,
                LoadingUnitsExchange = loadingUnitsExchange,
            }));

        public bool SendMessageStatus(string sessionStr, DateTimeOffset timestamp, int status, Guid guid, bool confirm) =>
            InSession(sessionStr, s => State.SendMessageStatus(s, new MessageStatusDto { Timestamp = timestamp, Status = (MessageStatus)status, Guid = guid, Confirmed = confirm }));

        public bool SendMessage(string sessionStr, string text, DateTimeOffset timestamp, Guid guid) =>
            InSession(sessionStr, s => State.SendMessage(s, new MessageDto { Text = text, Timestamp = timestamp, Guid = guid }));

        public bool SendPushNotificationToken(string session, string token) =>
            InSession(session, s => State.SendPushNotificationToken(s, new PushNotificationTokenDto { Token = token }));

        public string AddFile(string session, Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid) =>
            InSession(session, s => State.AddFile(s, new FileDto
            {
                Guid = guid,
                Checksum = checksum,
                Filename = filename,
                Type = type,
                Tonr = tonr,
                Tanr = tanr,
                StationId = stnr,
                Length = length,
                MessageGuid = messageGuid,
            }));

        public bool UploadFileFinished(string session, Guid guid, string url) => InSession(session, s => State.UploadFileFinished(s, guid, url));

        public bool DeleteFile(string session, Guid guid) => InSession(session, s => State.DeleteFile(s, guid));

        private T Locked<T>(Func<T> handle)
        {
            lock (State)
            {
                return handle();
            }
        }

        private T InSession<T>(string session, Func<Session, T> handle) =>
            Locked(() => handle(State.FindSession(session) ?? throw new FaultException("Unknown session")));

        private bool InSession(string session, Action<Session> handle) => InSession(session, s =>
        {
            handle(s);
            return true;
        });
    }
}
