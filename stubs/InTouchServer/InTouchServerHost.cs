// Replacement of the fleet server for local runs: ASP.NET Core on 127.0.0.1 serving the REST
// routes the app's RestMobileServiceClient calls, under /api/v1, and the older M4A app's SOAP
// service (MobileSoapService.Path) on the same state. Start it with
//   dotnet run --project stubs/InTouchServer -- --urls http://127.0.0.1:5080 [--seed path]
// or in-process with InTouchServerHost.Start(url, seedPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using SoapCore;

namespace InTouchServer
{
    public sealed class InTouchServerHost : IDisposable
    {
        public const string ApiRoot = "/api/v1";

        private readonly BlobStorage blobStorage;
        private WebApplication app;
        private string address;

        private InTouchServerHost(string[] args, string seedPath)
        {
            blobStorage = new BlobStorage(Environment.GetEnvironmentVariable("INTOUCH_BLOB_CONNECTION"));
            app = Build(args);
            State = new ServerState(seedPath ?? app.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), blobStorage.Connection);
        }

        public ServerState State { get; }

        /// <summary>The address the app's server-URL preference takes, e.g. http://127.0.0.1:5080/api/v1.</summary>
        public string Url => address ?? app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + ApiRoot;

        /// <summary>Starts on the url (port 0 takes a free port; see Url) with the seed file, default seed.json beside the assembly.</summary>
        public static InTouchServerHost Start(string url, string seedPath = null)
        {
            var host = new InTouchServerHost(new[] { "--urls", url }, seedPath);
            host.app.Start();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = new InTouchServerHost(args, null);
            host.app.Start();
            Console.WriteLine($"InTouchServer listening on {host.Url}, blob storage {host.State.BlobConnection}");
            host.app.WaitForShutdown();
        }

        /// <summary>Takes the server off the network (its port refuses connections); its state stays.</summary>
        public void Suspend()
        {
            var url = Url;
            Dispose();
            address = url;
        }

        /// <summary>Back on the address it had, with the state it had.</summary>
        public void Resume()
        {
            app = Build(new[] { "--urls", address[..^ApiRoot.Length] });
            app.Start();
            address = null;
        }

        public void Dispose()
        {
            if (address != null)
            {
                return;
            }

            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        private WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSoapCore();
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSingleton<IMobileService>(services => new MobileSoapService(this, services.GetRequiredService<IHttpContextAccessor>()));
            var app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<IMobileService>(MobileSoapService.Path, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            var api = app.MapGroup(ApiRoot);
            api.MapGet(Routes.Root, () => Json(true));
            api.MapGet("_state", () => Locked(() => Json(State)));
            api.MapPost(Routes.LoginCompany, async (HttpRequest r) =>
            {
                var dto = await BodyAsync<IntouchCompanyDto>(r);
                return Locked(() => State.VerifyCompany(dto.CompanyId, dto.CompanyPin) ? Json(ServiceUrl(r)) : Results.Unauthorized());
            });
            api.MapGet(Routes.GetClientUrl, (HttpRequest r) =>
                Locked(() => State.Companies.Any(c => c.CompanyId.ToString() == r.Query[Parameters.CompanyId]) ? Json(ServiceUrl(r)) : Results.NotFound()));
            api.MapGet(Routes.CheckDuplicatedLogin, (HttpRequest r) => Locked(() => Json(State.CheckDuplicatedLogin(
                int.Parse(r.Query[Parameters.CompanyId]), r.Query[Parameters.VehicleLogin], r.Query[Parameters.DriverLogin], r.Query[Parameters.Device]))));
            api.MapPost(Routes.Login, async (HttpRequest r) =>
            {
                var dto = await BodyAsync<InTouchLoginDto>(r);
                return Locked(() => Json(State.Login(dto)));
            });
            api.MapMethods("companies/{companyId:int}/vehicles/{vehicleLogin}/sessions/{sessionId}/{action}", new[] { "GET", "POST" }, SessionRouteAsync);
            return app;
        }

        /// <summary>The app's blob containers, before a session that hands out their address.</summary>
        internal void EnsureBlobContainers() => blobStorage.EnsureContainersAsync(State.FileContents).GetAwaiter().GetResult();

        private static IResult Json(object value)
        {
            return Results.Text(JsonConvert.SerializeObject(value), "application/json");
        }

        private static string ServiceUrl(HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}{ApiRoot}";
        }

        private static async Task<T> BodyAsync<T>(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        /// <summary>SendGpsData's body: gzip of an XML list of "sessionId#lat#lon#timestamp" lines.</summary>
        internal static List<GpsPoint> ParseGps(byte[] body)
        {
            using var zip = new GZipStream(new MemoryStream(body), CompressionMode.Decompress);
            var lines = (List<string>)new XmlSerializer(typeof(List<string>)).Deserialize(zip);
            return lines.Select(l => l.Split('#')).Select(p => new GpsPoint
            {
                SessionId = p[0],
                Latitude = decimal.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture),
                Longitude = decimal.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture),
                Timestamp = DateTimeOffset.Parse(p[3], System.Globalization.CultureInfo.InvariantCulture),
            }).ToList();
        }

        private IResult Locked(Func<IResult> handle)
        {
            lock (State)
            {
                return handle();
            }
        }

        /// <summary>
        /// Routes under companies/{id}/vehicles/{login}/sessions/{id}/: an unknown, ended or
        /// mismatched session gets 401 (LoggedIn answers false).
        /// </summary>
        private async Task<IResult> SessionRouteAsync(HttpRequest r, int companyId, string vehicleLogin, string sessionId, string action)
        {
            var body = new MemoryStream();
            await r.Body.CopyToAsync(body);
            if (action == Routes.GetSession)
            {
                await blobStorage.EnsureContainersAsync(State.FileContents);
            }

            T Dto<T>() => JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(body.ToArray()));
            return Locked(() =>
            {
                var s = State.FindSession(companyId, vehicleLogin, sessionId);
                if (action == Routes.LoggedIn)
                {
                    return Json(s != null);
                }

                if (s == null)
                {
                    return Results.Unauthorized();
                }

                switch (action)
                {
                    case Routes.LogoutSession: return Json(State.Logout(s));
                    case Routes.GetModificationCounter: return Json(s.Vehicle.ModificationCounter ?? 0);
                    case Routes.GetSession: return Json(State.GetSession(s, ServiceUrl(r)));
                    case Routes.RecalculateSession: return Json(true);
                    case Routes.GetLastDrivingPeriod: return Json(State.GetLastDrivingPeriod(s));
                    case Routes.SendDrivingPeriod: State.SendDrivingPeriod(s, Dto<DrivingPeriodDto>()); break;
                    case Routes.SendGpsData: State.SendGpsData(s, ParseGps(body.ToArray())); break;
                    case Routes.SendStationStatus: State.SendStationStatus(s, Dto<StationStatusDto>()); break;
                    case Routes.SendTourStatus: State.SendTourStatus(s, Dto<TourStatusDto>()); break;
                    case Routes.SendMessageStatus: State.SendMessageStatus(s, Dto<MessageStatusDto>()); break;
                    case Routes.SendMessage: State.SendMessage(s, Dto<MessageDto>()); break;
                    case Routes.SendStatus: State.SendStatus(s, Dto<StatusDto>()); break;
                    case Routes.SendPushNotificationToken: State.SendPushNotificationToken(s, Dto<PushNotificationTokenDto>()); break;
                    case Routes.AddFile: return Json(State.AddFile(s, Dto<FileDto>()));
                    case Routes.UploadFileFinished: return State.UploadFileFinished(s, Guid.Parse(r.Query[Parameters.Guid]), r.Query[Parameters.Url]) ? Json(true) : Results.NotFound();
                    case Routes.DeleteFile: return State.DeleteFile(s, Guid.Parse(r.Query[Parameters.Guid])) ? Json(true) : Results.NotFound();
                    default: return Results.NotFound();
                }

                return Json(true);
            });
        }
    }
}
