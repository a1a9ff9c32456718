// Replacement of the fleet server for local runs: its in-memory state (companies, vehicles with
// their tours and messages, drivers, sessions and everything the app sent), loaded from seed.json.
// The data model is 010's Objects classes, so the session the app downloads is written by
// JsonSerializationHelper exactly as the app reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using File = Pelbevio.InTouch.InTouchService.Contracts.Objects.File;

namespace InTouchServer
{
    public sealed class CompanyState
    {
        public int CompanyId { get; set; }
        public int Pin { get; set; }
        public string Name { get; set; }
        public List<IDriver> Drivers { get; set; }
        public List<IVehicle> Vehicles { get; set; }
    }

    public sealed class Session
    {
        public string Id { get; set; }
        public int CompanyId { get; set; }
        public string VehicleLogin { get; set; }
        public string DriverLogin { get; set; }
        public string Device { get; set; }
        public string Version { get; set; }
        public string Token { get; set; }
        public DateTime DateLogin { get; set; }
        public bool Active { get; set; }

        [JsonIgnore]
        public IVehicle Vehicle { get; set; }

        [JsonIgnore]
        public IDriver Driver { get; set; }
    }

    /// <summary>One call of the app that changed the state, with what it sent.</summary>
    public sealed class Received
    {
        public string Route { get; set; }
        public string SessionId { get; set; }
        public int CompanyId { get; set; }
        public string VehicleLogin { get; set; }
        public string DriverLogin { get; set; }
        public DateTimeOffset Time { get; set; }
        public object Body { get; set; }
    }

    public sealed class GpsPoint
    {
        public string SessionId { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    /// <summary>
    /// Not thread-safe: the host locks the instance around each request.
    /// </summary>
    public sealed class ServerState
    {
        /// <summary>Reads 010's interfaces into their classes, as the app's session reader does.</summary>
        internal static readonly JsonSerializer Serializer = CreateSerializer();

        public ServerState(string seedPath, string blobConnection)
        {
            BlobConnection = blobConnection;
            var seed = JObject.Parse(System.IO.File.ReadAllText(seedPath));
            foreach (JObject company in seed["Companies"])
            {
                var configuration = company["Configuration"]?.ToObject<IInTouchConfiguration>(Serializer);
                // A vehicle's own configuration names only the settings where it differs from its company's.
                foreach (var own in company["Vehicles"].Select(v => v["Configuration"]).OfType<JObject>())
                {
                    var merged = (JObject)company["Configuration"].DeepClone();
                    merged.Merge(own);
                    own.Replace(merged);
                }

                // A company file of the seed without a checksum is a file beside the server (the report form); its
                // content goes to blob storage under the company's id.
                foreach (var file in (company["Files"] ?? new JArray()).OfType<JObject>().Where(f => f["Checksum"] == null))
                {
                    var content = System.IO.File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, (string)file["FileName"]));
                    file["Checksum"] = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(content));
                    file["Length"] = content.Length;
                    file["ExternalUrl"] = $"{company["CompanyId"]}/{file["FileName"]}";
                    FileContents[(string)file["ExternalUrl"]] = content;
                }

                company["ConnectionString"] = blobConnection;
                var state = new CompanyState
                {
                    CompanyId = (int)company["CompanyId"],
                    Pin = (int)company["Pin"],
                    Name = (string)company["Name"],
                    Drivers = company["Drivers"].ToObject<List<IDriver>>(Serializer),
                    Vehicles = company["Vehicles"].ToObject<List<IVehicle>>(Serializer),
                };
                foreach (var vehicle in state.Vehicles)
                {
                    // Each vehicle gets its own company object, so its Files list holds only the
                    // company's seed files and what this vehicle added.
                    vehicle.Company = company.ToObject<ICompany>(Serializer);
                    vehicle.Configuration ??= configuration;
                    vehicle.ModificationCounter = 1;
                    ((Vehicle)vehicle).StatusToAcknowledge = new List<IGenericStatus>();
                    // The getters create the lists that UpdateParent and AddMessage expect.
                    _ = vehicle.Messages;
                    foreach (var tour in vehicle.Tours)
                    {
                        _ = tour.Stations;
                    }
                }

                Companies.Add(state);
            }
        }

        public string BlobConnection { get; }

        /// <summary>The content of the seed's company files, by their blob name in the "customer" container.</summary>
        public Dictionary<string, byte[]> FileContents { get; } = new Dictionary<string, byte[]>();

        public List<CompanyState> Companies { get; } = new List<CompanyState>();

        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();

        public List<Received> Received { get; } = new List<Received>();

        public bool VerifyCompany(int companyId, int pin)
        {
            return Companies.Any(c => c.CompanyId == companyId && c.Pin == pin);
        }

        /// <summary>
        /// "" when nobody else holds the vehicle or the driver; else a text the app tells apart by
        /// the word "Vehicle".
        /// </summary>
        public string CheckDuplicatedLogin(int companyId, string vehicleLogin, string driverLogin, string device)
        {
            var others = Sessions.Values.Where(s => s.Active && s.CompanyId == companyId && s.Device != device).ToList();
            if (others.Any(s => Same(s.VehicleLogin, vehicleLogin)))
            {
                return $"Vehicle {vehicleLogin} is already logged in";
            }

            return others.Any(s => Same(s.DriverLogin, driverLogin)) ? $"Driver {driverLogin} is already logged in" : string.Empty;
        }

        /// <summary>
        /// The new session id, or on refusal the name of the LogOnResult both apps parse (the older app's enum lacks
        /// the current one's aliases such as WrongVehiclePin).
        /// </summary>
        public string Login(InTouchLoginDto login)
        {
            var company = Companies.FirstOrDefault(c => c.CompanyId == login.CompanyId && c.Pin == login.CompanyPin);
            var vehicle = company?.Vehicles.FirstOrDefault(v => Same(v.Login, login.VehicleLogin));
            var driver = company?.Drivers.FirstOrDefault(d => Same(d.Login, login.DriverLogin));
            if (company == null)
            {
                return nameof(LogOnResult.BadCompany);
            }

            if (vehicle == null)
            {
                return nameof(LogOnResult.UnknownVehicle);
            }

            if (vehicle.Pin != login.VehiclePin)
            {
                return nameof(LogOnResult.IncorrectVehicleLogin);
            }

            if (driver == null)
            {
                return nameof(LogOnResult.UnknownDriver);
            }

            var duplicate = CheckDuplicatedLogin(login.CompanyId, login.VehicleLogin, login.DriverLogin, login.SimId);
            if (duplicate.Length > 0 && !login.ForceLogin)
            {
                return duplicate.Contains("Vehicle") ? nameof(LogOnResult.DuplicatedVehicleLogin) : nameof(LogOnResult.DuplicatedDriverLogin);
            }

            // A forced login ends the sessions holding the vehicle or driver; a device holds one session.
            foreach (var s in Sessions.Values.Where(s => s.Active && s.CompanyId == login.CompanyId
                && (s.Device == login.SimId || Same(s.VehicleLogin, login.VehicleLogin) || Same(s.DriverLogin, login.DriverLogin))))
            {
                s.Active = false;
            }

            var session = new Session
            {
                Id = Guid.NewGuid().ToString("N"),
                CompanyId = login.CompanyId,
                VehicleLogin = login.VehicleLogin,
                DriverLogin = login.DriverLogin,
                Device = login.SimId,
                Version = login.Version,
                Token = login.Token,
                DateLogin = DateTime.UtcNow,
                Active = true,
                Vehicle = vehicle,
                Driver = driver,
            };
            Sessions.Add(session.Id, session);
            Bump(session.Vehicle);
            return session.Id;
        }

        /// <summary>The active session the route names, or null.</summary>
        public Session FindSession(int companyId, string vehicleLogin, string sessionId)
        {
            return Sessions.TryGetValue(sessionId, out var s) && s.Active && s.CompanyId == companyId && Same(s.VehicleLogin, vehicleLogin) ? s : null;
        }

        /// <summary>The active session of that id (the older app's calls name only the id), or null.</summary>
        public Session FindSession(string sessionId)
        {
            return sessionId != null && Sessions.TryGetValue(sessionId, out var s) && s.Active ? s : null;
        }

        public bool Logout(Session session)
        {
            session.Active = false;
            Record(session, Routes.LogoutSession, null);
            return true;
        }

        /// <summary>The session as the app downloads it: gzip of the JSON that WriteSession writes.</summary>
        public byte[] GetSession(Session session, string serviceUrl)
        {
            session.Vehicle.Company.AlternativeRestClientUrl = serviceUrl;
            using (var buffer = new MemoryStream())
            {
                using (var zip = new GZipStream(buffer, CompressionLevel.Optimal))
                using (var writer = new StreamWriter(zip))
                {
                    JsonSerializationHelper.WriteSession(writer, ToVehicleSession(session));
                }

                return buffer.ToArray();
            }
        }

        public DrivingPeriodDto GetLastDrivingPeriod(Session session)
        {
            // Driving periods follow the driver; before the first one the driver is idle since login.
            return Received.Where(r => r.Route == Routes.SendDrivingPeriod && r.CompanyId == session.CompanyId && Same(r.DriverLogin, session.DriverLogin))
                .Select(r => (DrivingPeriodDto)r.Body).OrderBy(d => d.Timestamp).LastOrDefault()
                ?? new DrivingPeriodDto { Timestamp = session.DateLogin, Status = DrivingState.None };
        }

        public void SendDrivingPeriod(Session session, DrivingPeriodDto dto) => Record(session, Routes.SendDrivingPeriod, dto);

        public void SendGpsData(Session session, List<GpsPoint> points) => Record(session, Routes.SendGpsData, points);

        public void SendPushNotificationToken(Session session, PushNotificationTokenDto dto)
        {
            session.Token = dto.Token;
            Record(session, Routes.SendPushNotificationToken, dto);
        }

        public void SendTourStatus(Session session, TourStatusDto dto)
        {
            var tour = session.Vehicle.Tours.FirstOrDefault(t => t.Id == dto.TourId);
            if (tour != null)
            {
                tour.Status = dto.Status;
                tour.NeedsConfirmation &= !dto.Confirmed;
            }

            Change(session, Routes.SendTourStatus, dto);
        }

        public void SendStationStatus(Session session, StationStatusDto dto)
        {
            var station = session.Vehicle.Tours.Where(t => t.Id == dto.Tour).SelectMany(t => t.Stations).FirstOrDefault(s => s.Id == dto.StationId);
            // Only the steps the apps apply to a station are its status; a weight status's value is its weight.
            // A problem sets the station's problem flag, and an arrival or a reset clears it, as the apps do.
            if (station != null)
            {
                if (dto.Status == StationStatus.Error)
                {
                    station.ProblemReported = true;
                }
                else if (dto.Status == StationStatus.Arrived || dto.Status == StationStatus.Unknown)
                {
                    station.ProblemReported = false;
                }

                if (dto.Status.IsVisible())
                {
                    station.Status = dto.Status;
                }
                else if (dto.Status == StationStatus.Weight && int.TryParse(dto.DetailXml, out var weight))
                {
                    station.Weight = weight;
                }
            }

            Change(session, Routes.SendStationStatus, dto);
        }

        public void SendMessageStatus(Session session, MessageStatusDto dto)
        {
            var message = session.Vehicle.Messages.FirstOrDefault(m => m.Guid == dto.Guid);
            if (message != null)
            {
                message.Status = dto.Status;
                message.NeedsConfirmation &= !dto.Confirmed;
            }

            Change(session, Routes.SendMessageStatus, dto);
        }

        public void SendMessage(Session session, MessageDto dto)
        {
            session.Vehicle.AddMessage(new Message
            {
                Guid = dto.Guid,
                Text = dto.Text,
                Timestamp = dto.Timestamp,
                FromVehicle = true,
                Status = MessageStatus.Sent,
                SenderFirstName = session.Driver.FirstName,
                SenderLastName = session.Driver.LastName,
                CreationTimestamp = DateTime.UtcNow,
            });
            Change(session, Routes.SendMessage, dto);
        }

        /// <summary>A dispatcher's message to the vehicle; the app gets it with its next download of the session.</summary>
        public IMessage SendToVehicle(int companyId, string vehicleLogin, string text, bool needsConfirmation)
        {
            var vehicle = Companies.Single(c => c.CompanyId == companyId).Vehicles.Single(v => Same(v.Login, vehicleLogin));
            var message = vehicle.AddMessage(new Message
            {
                Guid = Guid.NewGuid(),
                Text = text,
                Timestamp = DateTimeOffset.Now,
                Status = MessageStatus.Sent,
                NeedsConfirmation = needsConfirmation,
                SenderFirstName = "Eva",
                SenderLastName = "Dispatch",
                CreationTimestamp = DateTime.UtcNow,
            });
            Bump(vehicle);
            return message;
        }

        /// <summary>
        /// A generic status is applied to the vehicle's data by its own Update, as the app applies
        /// it locally, and listed in StatusToAcknowledge until the app sends its AcknowledgeStatus.
        /// </summary>
        public void SendStatus(Session session, StatusDto dto)
        {
            var statusId = (string)JObject.Parse(dto.StatusJson)[nameof(IGenericStatus.StatusId)];
            var toAcknowledge = (List<IGenericStatus>)session.Vehicle.StatusToAcknowledge;
            toAcknowledge.RemoveAll(s => s.StatusId == statusId);
            var type = typeof(GenericStatusBase).Assembly.GetType(typeof(GenericStatusBase).Namespace + "." + dto.Type);
            if (type != typeof(AcknowledgeStatus))
            {
                if (type != null && typeof(GenericStatusBase).IsAssignableFrom(type))
                {
                    var status = (GenericStatusBase)JsonConvert.DeserializeObject(dto.StatusJson, type);
                    var vehicleSession = ToVehicleSession(session);
                    vehicleSession.UpdateParent();
                    status.Update(vehicleSession);
                }

                toAcknowledge.Add(new JObject
                {
                    [nameof(IGenericStatus.StatusId)] = statusId,
                    [nameof(IGenericStatus.TransferStatus)] = (int)StatusState.ReceivedServer,
                    [nameof(IGenericStatus.Timestamp)] = DateTimeOffset.Now,
                }.ToObject<IGenericStatus>(Serializer));
            }

            Change(session, Routes.SendStatus, dto);
        }

        /// <summary>Registers the file and returns its blob name in the app's containers.</summary>
        public string AddFile(Session session, FileDto dto)
        {
            var file = session.Vehicle.Company.Files.FirstOrDefault(f => f.Guid == dto.Guid);
            if (file == null)
            {
                file = new File
                {
                    Guid = dto.Guid,
                    Checksum = dto.Checksum,
                    FileName = dto.Filename,
                    Type = dto.Type,
                    ToNr = dto.Tonr,
                    TaNr = dto.Tanr,
                    StationId = dto.StationId,
                    Length = dto.Length,
                    MessageGuid = dto.MessageGuid,
                    DocumentCategoryId = dto.DocumentCategoryId,
                    ExternalUrl = $"{session.CompanyId}/{session.Vehicle.Login}/{dto.Guid}{Path.GetExtension(dto.Filename)}",
                    Transmitted = TransmissionStatus.ToUpload,
                    CreationTimestamp = DateTime.UtcNow,
                    LastChangeTimestamp = DateTime.UtcNow,
                };
                session.Vehicle.Company.AddFile(file);
                Change(session, Routes.AddFile, dto);
            }

            return file.ExternalUrl;
        }

        public bool UploadFileFinished(Session session, Guid guid, string url)
        {
            var file = session.Vehicle.Company.Files.FirstOrDefault(f => f.Guid == guid);
            if (file == null)
            {
                return false;
            }

            file.ExternalUrl = url;
            file.Transmitted = TransmissionStatus.Transmitted;
            file.LastChangeTimestamp = DateTime.UtcNow;
            Change(session, Routes.UploadFileFinished, new UploadFileFinishedDto { Guid = guid, Url = url });
            return true;
        }

        public bool DeleteFile(Session session, Guid guid)
        {
            var file = session.Vehicle.Company.Files.FirstOrDefault(f => f.Guid == guid);
            if (file == null)
            {
                return false;
            }

            session.Vehicle.Company.RemoveFile(file);
            Change(session, Routes.DeleteFile, new { Guid = guid });
            return true;
        }

        private static VehicleSession ToVehicleSession(Session session)
        {
            return new VehicleSession
            {
                SessionId = session.Id,
                DateLogin = session.DateLogin,
                Device = session.Device,
                Version = session.Version,
                Driver = session.Driver,
                Vehicle = session.Vehicle,
                ModificationCounter = session.Vehicle.ModificationCounter,
                PushNotification = new PushNotificationSettings { Token = session.Token },
            };
        }

        private static JsonSerializer CreateSerializer()
        {
            var serializer = JsonSerializer.CreateDefault();
            serializer.Converters.Add(new InTouchDataModelConverter());
            return serializer;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A change to the vehicle's data (the app's or dispatch's): the app downloads it at its next check.</summary>
        public static void Bump(IVehicle vehicle)
        {
            vehicle.ModificationCounter = (vehicle.ModificationCounter ?? 0) + 1;
        }

        private void Change(Session session, string route, object body)
        {
            Record(session, route, body);
            Bump(session.Vehicle);
        }

        private void Record(Session session, string route, object body)
        {
            Received.Add(new Received
            {
                Route = route,
                SessionId = session.Id,
                CompanyId = session.CompanyId,
                VehicleLogin = session.VehicleLogin,
                DriverLogin = session.DriverLogin,
                Time = DateTimeOffset.Now,
                Body = body,
            });
        }
    }
}
