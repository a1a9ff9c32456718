/*
 * Implements the mobile service contract as a REST client over one HttpClient. Each public method
 * builds a DTO or query parameters, sends it through PostAsync or GetAsync, and turns the HTTP
 * status and JSON body into a plain result. Both helpers go through PrepareRequest, which joins
 * the service URI, the route and an escaped query string, and serializes the body with
 * CreateHttpContent. Most routes get a company/vehicle/session prefix from
 * CreateSessionAwareRoute, read from DataAccessContext on every call. Every failure is logged
 * through OnError; some methods then return false or an empty value, and others rethrow.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.DataAccess.RestMobileService
{
    internal sealed class RestMobileServiceClient : InTouchService.Contracts.IMobileService, IDisposable
    {
        /// <summary>
        /// Static, so every instance writes to the same logger.
        /// </summary>
        private static Pelbevio.Mobile.Contracts.Logger.ILog log = Mobile.Common.Logger.LogManager.GetLogger<RestMobileServiceFactory>();

        /// <summary>
        /// Reused by GetSessionAsync to deserialize straight from the response stream instead of
        /// from a buffered string.
        /// </summary>
        private readonly JsonSerializer serializer = new JsonSerializer();

        internal RestMobileServiceClient(string uri, IDataAccessContext dataAccessContext)
        {
            // Parsing here makes a malformed URL throw in the constructor rather than on the first
            // request.
            this.ServiceUri = new Uri(uri);
            this.DataAccessContext = dataAccessContext;
            // disposeHandler is false because the handler is static and shared; disposing this
            // client leaves it intact for the next client built with it.
            Client = new HttpClient(handler: ClientHandler, disposeHandler: false);
            // With the defaults cleared, the only headers sent are the ones PrepareRequest adds to
            // each request.
            Client.DefaultRequestHeaders.Clear();
            // Uses 120 seconds from the factory. A request that runs longer ends in an exception,
            // which each method's catch block logs.
            Client.Timeout = TimeSpan.FromSeconds(RestMobileServiceFactory.DefaultTimeout);
            log.Debug("Initialized with " + uri);
        }

        private HttpClient Client { get; set; }

        private Uri ServiceUri { get; }

        private IDataAccessContext DataAccessContext { get; }

        /// <summary>
        /// One handler, and with it one connection pool, is shared by all instances of this class.
        /// </summary>
        private static HttpClientHandler ClientHandler { get; } = new HttpClientHandler();

        public void Dispose()
        {
            // The null-conditional call makes a second Dispose a no-op.
            this.Client?.Dispose();
            this.Client = null;
        }

        #region mobile web service interface
        /// <summary>
        /// The compressed bytes go out unchanged, because CreateHttpContent wraps a byte[] in
        /// ByteArrayContent rather than JSON. The content type is set explicitly, since that
        /// content carries none.
        /// </summary>
        public async Task<bool> SendGpsDataAsync(byte[] csvListCompressed, CancellationToken token)
        {
            try
            {
                var response = await PostAsync(
                        route: CreateSessionAwareRoute("SendGpsData"),
                        content: csvListCompressed,
                        contentHeaders: new[] { ("Content-Type", "application/octet-stream") },
                        token: token);
                // Only 200 counts as success; for example, a 204 or 500 yields false. Exceptions,
                // including cancellation, also yield false through the catch.
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
        }

        public async Task<bool> SendDrivingPeriodAsync(DateTimeOffset timestamp, int status, CancellationToken token)
        {
            try
            {
                // The int status is cast to the enum without a range check, so an undefined number
                // is sent as that numeric value.
                var content = new DrivingPeriodDto
                {
                    Timestamp = timestamp,
                    Status = (DrivingState)status,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendDrivingPeriod"),
                    content: content,
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
        }

        public async Task<bool> SendStationStatusAsync(int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, bool preventNewStatus, decimal? latitude, decimal? longitude, CancellationToken token)
        {
            // The matching "--" trace sits inside the try before the return, so it is logged only
            // when no exception occurs.
            log.Trace($"++Send station status");
            try
            {
                // Recalculate is sent as false here, as in the other Send methods; only
                // AddFileAsync sends true.
                var content = new StationStatusDto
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
                    PreventNewStatus = preventNewStatus,
                    Recalculate = false,
                    Latitude = latitude,
                    Longitude = longitude,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendStationStatus"),
                    content: content,
                    token: token);
                log.Trace($"--Send station status");
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
        }

        public async Task<bool> SendTourStatusAsync(int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, decimal? latitude, decimal? longitude, CancellationToken token)
        {
            try
            {
                var content = new TourStatusDto
                {
                    TourId = tour,
                    Timestamp = timestamp,
                    DetailXml = detailXml,
                    Status = (TourStatus)status,
                    Confirmed = confirm,
                    CustomData = customData,
                    Recalculate = false,
                    Latitude = latitude,
                    Longitude = longitude,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendTourStatus"),
                    content: content,
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
        }

        public async Task<bool> SendMessageStatusAsync(DateTimeOffset timestamp, int status, Guid guid, bool confirm, decimal? latitude, decimal? longitude, CancellationToken token)
        {
            try
            {
                var content = new MessageStatusDto
                {
                    Timestamp = timestamp,
                    Status = (MessageStatus)status,
                    Guid = guid,
                    Confirmed = confirm,
                    Recalculate = false,
                    Latitude = latitude,
                    Longitude = longitude,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendMessageStatus"),
                    content: content,
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
        }

        /// <summary>
        /// Unlike the other Send methods, this one rethrows after logging, so callers must handle
        /// network errors and cancellation themselves.
        /// </summary>
        public async Task<bool> SendMessageAsync(string text, DateTimeOffset timestamp, Guid guid, CancellationToken token)
        {
            try
            {
                var content = new MessageDto
                {
                    Text = text,
                    Timestamp = timestamp,
                    Guid = guid,
                    Recalculate = false,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendMessage"),
                    content: content,
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The finally block writes the closing trace on every path, including failure.
        /// </summary>
        public async Task<bool> SendStatusAsync(string type, string statusJson, decimal? latitude, decimal? longitude, CancellationToken token)
        {
            log.Trace($"++Send status");
            // Logs the full status JSON at debug level before sending.
            log.DebugFormat("Send status {0}", statusJson);
            try
            {
                var content = new StatusDto
                {
                    Type = type,
                    StatusJson = statusJson,
                    Recalculate = false,
                    Latitude = latitude,
                    Longitude = longitude,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendStatus"),
                    content: content,
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                return false;
            }
            finally
            {
                log.Trace($"--Send status");
            }
        }
        #endregion

        /// <summary>
        /// Returns -1 for any non-200 status. Otherwise the body is parsed as a JSON integer, so
        /// "42" gives 42. Exceptions, including a body that isn't an integer, are logged and
        /// rethrown.
        /// </summary>
        public async Task<int> GetModificationCounterAsync(CancellationToken token)
        {
            try
            {
                var response = await GetAsync(route: CreateSessionAwareRoute("GetModificationCounter"), token: token);
                // The body is read before the status is checked, so it is consumed even when it is
                // then ignored.
                var responseBody = await response.Content.ReadAsStringAsync();

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return -1;
                }

                return JsonConvert.DeserializeObject<int>(responseBody);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Sends the caller's counter as a query parameter and returns null for any non-200 status.
        /// The body is expected to be JSON that Json.NET reads as a byte[], i.e. a base64 string,
        /// and is deserialized while streaming.
        /// </summary>
        public async Task<byte[]> GetSessionAsync(int modificationCounter, CancellationToken token)
        {
            try
            {
                var response = await GetAsync(
                    route: CreateSessionAwareRoute("GetSession"),
                    parameters: new[] { ("modificationCounter", modificationCounter.ToString()) },
                    token: token);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }
                
                using (var responseStream = await response.Content.ReadAsStreamAsync())
                using (var reader = new StreamReader(responseStream))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    return serializer.Deserialize<byte[]>(jsonReader);
                }
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }
        
        /// <summary>
        /// Returns false for a non-200 status; otherwise the body is parsed as a JSON boolean.
        /// Network failures are rethrown, so callers can tell "not logged in" from "service
        /// unreachable".
        /// </summary>
        public async Task<bool> LoggedInAsync(CancellationToken token)
        {
            try
            {
                var response = await GetAsync(route: CreateSessionAwareRoute("LoggedIn"), token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(responseBody);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Posts to the plain "Login" route without the session prefix, so it does not rely on
        /// DataAccessContext. It returns the JSON string from the body, or an empty string for a
        /// non-200 status.
        /// </summary>
        public async Task<string> LoginAsync(InTouchLoginDto login, CancellationToken token)
        {
            try
            {
                var response = await PostAsync(route: "Login", content: login, token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return string.Empty;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(responseBody);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Returns (true, body string) on 200 and (false, "") on any other status or any exception;
        /// nothing is rethrown.
        /// </summary>
        public async Task<Tuple<bool, string>> LoginCompanyAsync(int company, int companyPin, CancellationToken token)
        {
            try
            {
                var content = new IntouchCompanyDto
                {
                    CompanyId = company,
                    CompanyPin = companyPin,
                };

                var response = await PostAsync(route: "LoginCompany", content: content, token: token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    var url = JsonConvert.DeserializeObject<string>(responseBody);

                    return Tuple.Create(true, url);
                }

                return Tuple.Create(false, string.Empty);
            }
            catch (Exception e)
            {
                OnError(e);
                return Tuple.Create(false, string.Empty);
            }
        }

        /// <summary>
        /// Uses a plain route with companyId as the only query parameter. A non-200 status or any
        /// exception gives an empty string.
        /// </summary>
        public async Task<string> GetClientUrlAsync(int company, CancellationToken token)
        {
            try
            {
                var response = await GetAsync(
                    route: "GetClientUrl",
                    parameters: new[] { ("companyId", company.ToString()) },
                    token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return string.Empty;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                var url = JsonConvert.DeserializeObject<string>(responseBody);

                return url;
            }
            catch (Exception e)
            {
                OnError(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as LoggedInAsync: false on a non-200 status, the JSON boolean from the body
        /// otherwise, and exceptions rethrown.
        /// </summary>
        public async Task<bool> LogoutSessionAsync(CancellationToken token)
        {
            try
            {
                var response = await GetAsync(route: CreateSessionAwareRoute("LogoutSession"), token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(responseBody);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The login fields travel as query parameters. A null VehicleLogin, DriverLogin or SimId
        /// makes Uri.EscapeDataString in PrepareRequest throw; that exception is logged and
        /// rethrown.
        /// </summary>
        public async Task<string> CheckDuplicatedLoginAsync(InTouchLoginDto login, CancellationToken token)
        {
            try
            {
                var response = await GetAsync(
                    route: "CheckDuplicatedLogin",
                    parameters: new[]
                {
                    ("companyId", login.CompanyId.ToString()),
                    ("companyPin", login.CompanyPin.ToString()),
                    ("vehicleLogin", login.VehicleLogin),
                    ("driverLogin", login.DriverLogin),
                    ("vehiclePin", login.VehiclePin.ToString()),
                    ("device", login.SimId),
                },

                token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return string.Empty;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(responseBody);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Never returns a default value. A non-200 status or a literal JSON null body throws
        /// InvalidOperationException, which the catch below logs and rethrows.
        /// </summary>
        public async Task<Tuple<DrivingState, DateTimeOffset>> GetLastDrivingPeriodAsync(CancellationToken token)
        {
            try
            {
                var response = await GetAsync(route: CreateSessionAwareRoute("GetLastDrivingPeriod"), token: token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new InvalidOperationException("GetLastDrivingPeriod statusCode " + response.StatusCode);
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                var drivingPeriod = JsonConvert.DeserializeObject<DrivingPeriodDto>(responseBody);
                if (drivingPeriod == null)
                {
                    throw new InvalidOperationException("Last driving period couldn't be retrieved!");
                }

                return Tuple.Create(drivingPeriod.Status, drivingPeriod.Timestamp);
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The only request that sends Recalculate = true. It returns the JSON string from a 200
        /// body, or an empty string for any other status.
        /// </summary>
        public async Task<string> AddFileAsync(Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid, Guid? parentGuid, long? documentCategoryId, CancellationToken token)
        {
            try
            {
                var content = new FileDto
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
                    ParentGuid = parentGuid,
                    DocumentCategoryId = documentCategoryId,
                    Recalculate = true,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("AddFile"),
                    content: content,
                    token: token);
                var url = string.Empty;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    url = JsonConvert.DeserializeObject<string>(responseBody);
                }

                return url;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The flag is sent as "False", because bool.ToString() capitalizes it. A non-200 status
        /// gives false, while exceptions are rethrown.
        /// </summary>
        public async Task<bool> UploadFileFinishedAsync(Guid guid, string url, CancellationToken token)
        {
            try
            {
                var response = await GetAsync(
                    route: CreateSessionAwareRoute("UploadFileFinished"),
                    parameters: new[]
                    {
                        ("guid", guid.ToString()),
                        ("url", url),
                        ("recalculate", false.ToString()),
                    },
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Uses the same query encoding and error handling as UploadFileFinishedAsync.
        /// </summary>
        public async Task<bool> DeleteFileAsync(Guid guid, CancellationToken token)
        {
            try
            {
                var response = await GetAsync(
                    route: CreateSessionAwareRoute("DeleteFile"),
                    parameters: new[]
                    {
                        ("guid", guid.ToString()),
                        ("recalculate", false.ToString()),
                    },
                    token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        public async Task<bool> ConnectivityTestAsync(CancellationToken token)
        {
            try
            {
                // The empty route makes the request URI the service URI followed by "/", so this
                // probes the API root without any session.
                var response = await GetAsync(route: "", token: token);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The string parameter is the push token itself; the cancellation token is named
        /// differently so the two are not confused.
        /// </summary>
        public async Task<bool> SendPushNotificationTokenAsync(string token, CancellationToken cancellationToken)
        {
            try
            {
                var content = new PushNotificationTokenDto
                {
                    Token = token,
                };

                var response = await PostAsync(
                    route: CreateSessionAwareRoute("SendPushNotificationToken"),
                    content: content,
                    token: cancellationToken);
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                OnError(e);
                throw;
            }
        }

        /// <summary>
        /// The response is awaited but never inspected, and exceptions are logged and swallowed, so
        /// the returned task always completes normally.
        /// </summary>
        public async Task RecalculateSessionAsync(CancellationToken cancellationToken)
        {
            try
            {
                var response = await GetAsync(
                    route: CreateSessionAwareRoute("RecalculateSession"),
                    token: cancellationToken);
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// A byte[] is sent as-is. Anything else is serialized with JObject.FromObject, so it must
        /// serialize to a JSON object; a primitive or a collection throws there.
        /// </summary>
        private static HttpContent CreateHttpContent(object value)
        {
            if (value is byte[] data)
            {
                return new ByteArrayContent(data);
            }

            return new StringContent(JObject.FromObject(value).ToString(), Encoding.UTF8, "application/json");
        }

        private Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, CancellationToken token)
        {
            return Client.SendAsync(message, token);
        }

        /// <summary>
        /// The route is appended before formatting, so any braces in it would be read as format
        /// items. Example: CompanyId 7, VehicleLogin "truck", SessionId "abc" and route
        /// "SendStatus" give "companies/7/vehicles/truck/sessions/abc/SendStatus".
        /// </summary>
        private string CreateSessionAwareRoute(string route)
        {
            return string.Format(RestMobileServiceFactory.SessionAwareRoute + "/" + route, DataAccessContext.CompanyId, DataAccessContext.VehicleLogin, DataAccessContext.SessionId);
        }

        /// <summary>
        /// Builds the full request: base URI and route, an optional query string, an optional body
        /// with its content headers, and request headers.
        /// </summary>
        private HttpRequestMessage PrepareRequest(HttpMethod method, string route, object content = null, IEnumerable<(string key, string value)> headers = null, IEnumerable<(string key, string value)> contentHeaders = null, IEnumerable<(string key, string value)> parameters = null)
        {
            // The service URI's string form is joined with "/" and the route as text, with no
            // normalization of slashes.
            var requestUri = $"{ServiceUri}/{route}";
            var queryString = new StringBuilder();
            // Only values are escaped; keys are appended verbatim.
            foreach (var param in parameters ?? Enumerable.Empty<(string key, string value)>())
            {
                var key = param.key;
                var value = param.value;
                queryString.Append(key);
                queryString.Append("=");
                queryString.Append(Uri.EscapeDataString(value));
                queryString.Append("&");
            }

            // Any parameter adds at least "=&", so an empty length means no parameters. For
            // example, [("guid","g"),("recalculate","False")] builds "guid=g&recalculate=False&",
            // and the trailing "&" is removed below.
            if (queryString.Length > 1)
            {
                queryString.Remove(queryString.Length - 1, 1);
                // A "/" is placed before the "?", giving URLs such as
                // ".../DeleteFile/?guid=g&recalculate=False".
                requestUri = $"{requestUri}/?{queryString}";
            }

            var result = new HttpRequestMessage(method, requestUri);
            // Content headers are applied only when there is a body; without content they are
            // silently ignored.
            if (content != null)
            {
                result.Content = RestMobileServiceClient.CreateHttpContent(content);
                foreach (var contentHeader in contentHeaders ?? Enumerable.Empty<(string key, string value)>())
                {
                    var key = contentHeader.key;
                    var value = contentHeader.value;
                    result.Content.Headers.Add(key, value);
                }
            }

            foreach (var header in headers ?? Enumerable.Empty<(string key, string value)>())
            {
                var key = header.key;
                var value = header.value;
                result.Headers.Add(key, value);
            }

            return result;
        }

        /// <summary>
        /// Disposes the request once the response has arrived. The response itself is returned
        /// undisposed, so the caller owns it.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync(string route, CancellationToken token, object content = null, IEnumerable<(string key, string value)> headers = null, IEnumerable<(string key, string value)> contentHeaders = null, IEnumerable<(string key, string value)> parameters = null)
        {
            using (var request = PrepareRequest(HttpMethod.Post, route, content, headers, contentHeaders, parameters))
            {
                return await SendAsync(request, token);
            }
        }

        /// <summary>
        /// Same flow as PostAsync with GET. It accepts content for symmetry, although none of the
        /// callers pass any.
        /// </summary>
        private async Task<HttpResponseMessage> GetAsync(string route, CancellationToken token, object content = null, IEnumerable<(string key, string value)> headers = null, IEnumerable<(string key, string value)> contentHeaders = null, IEnumerable<(string key, string value)> parameters = null)
        {
            using (var request = PrepareRequest(HttpMethod.Get, route, content, headers, contentHeaders, parameters))
            {
                return await SendAsync(request, token);
            }
        }

        /// <summary>
        /// Only logs; whether the error is swallowed or rethrown is decided by each caller's catch
        /// block.
        /// </summary>
        private void OnError(Exception exception)
        {
            log.Error(exception);
        }
    }
}
