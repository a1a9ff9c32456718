/*
 * Forwards the app's outgoing data and queries to the InTouch web service obtained from
 * mobileServiceFactory, mostly by flattening status, message, file and driving-period objects into
 * the service's argument lists. GPS points are turned into '#'-separated lines and compressed by
 * CommunicationUtils before sending, and downloaded sessions are unpacked and stamped by
 * CommunicationUtils.ParseSession. AddFileAsync moves a file entry through its transmission
 * states, with up to three passes. CheckConnectionAsync caches its last connectivity result in
 * AppPreferences to limit how often the server is probed. Two calls hold a wake lock from
 * alarmProvider while they run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// Communication via the InTouch web service.
    /// </summary>
    internal class CommunicationService : ICommunicationService
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CommunicationService));

        /// <summary>
        /// Read on every WebService access rather than cached in this class; SetWebServiceUrl
        /// writes its URL.
        /// </summary>
        private readonly IMobileServiceFactory mobileServiceFactory;
        /// <summary>
        /// Used only to hold a wake lock around SendPushNotificationTokenAsync and
        /// GetLastDrivingPeriodAsync.
        /// </summary>
        private readonly IAlarmProvider alarmProvider;

        public CommunicationService(IMobileServiceFactory mobileServiceFactory, IAlarmProvider alarmProvider)
        {
            this.mobileServiceFactory = mobileServiceFactory;
            this.alarmProvider = alarmProvider;
        }

        /// <summary>
        /// The indicator whether a connection to the web service was succesful or not.
        /// </summary>
        public bool PoorQuality
        {
            // Plain auto-property; nothing in this class reads or sets it.
            get; set;
        }

        /// <summary>
        /// Gets the web service.
        /// </summary>
        private IMobileService WebService => mobileServiceFactory.WebService;

        /// <summary>
        /// Send station status to web service for specified status.
        /// </summary>
        /// <param name="stationStatus">Change to station status.</param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> SendStationStatusAsync(IStationStatusEx stationStatus, CancellationToken token)
        {
            // The status enum is cast to int for the service call, and the other station status
            // fields are passed along in this order, position included.
            return WebService.SendStationStatusAsync(
                stationStatus.TourId,
                stationStatus.StationId,
                stationStatus.Timestamp,
                (int)stationStatus.Status,
                stationStatus.DetailXml,
                stationStatus.Wab1,
                stationStatus.Wab2,
                stationStatus.CustomData,
                stationStatus.LoadingUnitsExchange,
                stationStatus.PreventNewStatus,
                stationStatus.Latitude,
                stationStatus.Longitude,
                token);
        }

        /// <summary>
        /// General status updates
        /// </summary>
        /// <param name="type">Type of status</param>
        /// <param name="statusJson">Json</param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> SendStatusAsync(string type, string statusJson, decimal? latitude, decimal? longitude, CancellationToken token)
        {
            // The caller's JSON text is passed through as it is; no serialization happens here.
            return WebService.SendStatusAsync(type, statusJson, latitude, longitude, token);
        }

        /// <summary>
        /// Send tour status to web service for specified tour.
        /// </summary>
        /// <param name="tourStatus">Change to tour status.</param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> SendTourStatusAsync(ITourStatusEx tourStatus, CancellationToken token)
        {
            // As with station status, only the status enum is converted to int; the acknowledgment
            // flag and position go along unchanged.
            return WebService.SendTourStatusAsync(
                tourStatus.TourId,
                tourStatus.Timestamp,
                tourStatus.DetailXml,
                (int)tourStatus.Status,
                tourStatus.Acknowledgment,
                tourStatus.CustomData,
                tourStatus.Latitude,
                tourStatus.Longitude,
                token);
        }

        /// <summary>
        /// Set message status at web service for specified message.
        /// </summary>
        /// <param name="messageStatus">Change to message status.</param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> SendMessageStatusAsync(IMessageStatusEx messageStatus, CancellationToken token)
        {
            // The log entry is written before the call, so it appears even when the send throws or
            // returns false.
            log.Debug($"SendMessageStatus s:{messageStatus.SessionId} guid:{messageStatus.Guid} status:{messageStatus.Status} timestamp:{messageStatus.Timestamp}");
            return WebService.SendMessageStatusAsync(
                messageStatus.Timestamp,
                (int)messageStatus.Status,
                messageStatus.Guid,
                messageStatus.Acknowledgment,
                messageStatus.Latitude,
                messageStatus.Longitude,
                token);
        }

        /// <summary>
        /// Only the timestamp and the status cast to int are sent; a driving period carries no
        /// position here.
        /// </summary>
        public Task<bool> SendDrivingPeriodAsync(IDrivingPeriodEx drivingPeriod, CancellationToken token)
        {
            return WebService.SendDrivingPeriodAsync(
                drivingPeriod.Timestamp,
                (int)drivingPeriod.Status,
                token);
        }

        /// <summary>
        /// Set gps data at web server.
        /// </summary>
        /// <param name="gpsDatas">The data to be updated at the server</param>
        /// <param name="token">Cancellation token</param>
        public async Task<bool> SendGpsDataAsync(IEnumerable<IGpsDataEx> gpsDatas, CancellationToken token)
        {
            // CSV with no header: sessionId#lat#long#timestamp
            var gpsDataList = gpsDatas as IList<IGpsDataEx> ?? gpsDatas.ToList();

            // One line per point, e.g. session S1 at 48.1, 11.5 becomes "S1#48.1#11.5#" followed
            // by the timestamp in round-trip "O" format. InvariantCulture keeps '.' as the decimal
            // separator whatever the device locale. The input was put into a list above so it is
            // enumerated only once, even though the failure log reads it again.
            var csvList = gpsDataList.Select(gpsData => $"{gpsData.SessionId}#{gpsData.Latitude.ToString(CultureInfo.InvariantCulture)}#{gpsData.Longitude.ToString(CultureInfo.InvariantCulture)}#{gpsData.Timestamp:O}").ToList();
            // The whole list of lines is XML-serialized and gzip-compressed into one byte array,
            // so all points go to the server in a single call.
            var compressed = CommunicationUtils.Compress(csvList);

            var success = await WebService.SendGpsDataAsync(compressed, token);
            if (!success)
            {
                // On failure the total and a count per session id are logged; nothing is retried
                // or kept here, and the caller gets false.
                log.Error($"SendGpsData failed count:{csvList.Count}");
                foreach (var c in gpsDataList.GroupBy(gps => gps.SessionId))
                {
                    log.Error($"SendGpsData SessionId:{c.Key} count:{c.Count()}");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Add message to web service for specified vehicle.
        /// </summary>
        /// <param name="message">Message to add.</param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> SendMessageAsync(IVehicleMessageEx message, CancellationToken token)
        {
            return WebService.SendMessageAsync(message.Text, message.Timestamp, message.Guid, token);
        }

        /// <summary>
        /// Updates external file entry at web service with correct Url.
        /// </summary>
        /// <param name="file">File to update.</param>
        /// <param name="token">Cancellation token</param>
        public Task<bool> UploadFileFinishedAsync(IFileEx file, CancellationToken token)
        {
            return WebService.UploadFileFinishedAsync(
                file.Guid,
                file.ExternalUrl,
                token);
        }

        /// <summary>
        /// Adds or removes file-entry to/from to web service, depending on Transmitted state.
        /// </summary>
        /// <param name="file">File to add or delete.</param>
        /// <param name="token">Cancellation token</param>
        public async Task<bool> AddFileAsync(IFileEx file, CancellationToken token)
        {
            // Use a counter to prevent an endless loop
            var retry = 3;
            // At most three passes. Each pass that fails decrements retry: zero length, an empty
            // upload link, an exception or a failed delete. Cancellation ends the loop with false.
            while (!token.IsCancellationRequested && retry > 0)
            {
                if (file.Transmitted == TransmissionStatus.Pending)
                {
                    try
                    {
                        // A null Length counts as 0. That case is logged as an error and uses up a
                        // pass without calling the service, so such a file yields false after
                        // three passes.
                        var length = file.Length ?? 0;
                        log.Debug($"AddFile {file.Guid} {file.FileName} len:{length}");
                        if (length > 0)
                        {
                            // Registers the file entry with the server. Only the bare file name is
                            // sent, and the parent guid is null when the file has no parent.
                            var uploadLink = await this.WebService.AddFileAsync(
                                file.Guid,
                                file.Checksum,
                                Path.GetFileName(file.FileName),
                                file.Type,
                                file.ToNr,
                                file.TaNr,
                                file.StationId,
                                length,
                                file.MessageGuid,
                                file.Parent?.Guid,
                                file.DocumentCategoryId,
                                token);
                            // The returned link is stored even when empty or blank; only a
                            // non-blank link moves the file to ToUpload and ends the method with
                            // true.
                            file.ExternalUrl = uploadLink;
                            if (!string.IsNullOrWhiteSpace(file.ExternalUrl))
                            {
                                file.Transmitted = TransmissionStatus.ToUpload;
                                log.Debug($"AddFile ToUpload {file.Guid} {file.FileName} {file.ExternalUrl}");
                                return true;
                            }

                            log.Warn($"AddFile {file.Guid} failed");
                        }
                        else
                        {
                            log.Error($"AddFile Length:0 {file.Guid} {file.FileName}");
                        }
                    }
                    catch (System.TimeoutException ex)
                    {
                        // Timeouts and all other exceptions are logged alike and the loop tries
                        // again. A cancellation thrown by the service call is caught here too,
                        // after which the loop condition sees the cancelled token and exits.
                        log.Error($"AddFile {file.Guid} {file.FileName}", ex);
                    }
                    catch (System.Exception ex)
                    {
                        log.Error($"AddFile {file.Guid} {file.FileName}", ex);
                    }
                }
                else if (file.Transmitted == TransmissionStatus.DeletePending)
                {
                    log.Debug($"DeleteFile at webservice {file.Guid} {file.FileName}");
                    // On true the file becomes Deleted and the method returns true; on false a
                    // warning is logged and the loop tries again.
                    if (await this.WebService.DeleteFileAsync(file.Guid, token))
                    {
                        file.Transmitted = TransmissionStatus.Deleted;
                        return true;
                    }
                    else
                    {
                        log.Warn($"DeleteFile at webservice failed {file.Guid} {file.FileName}");
                    }
                }
                else
                {
                    // Not handled, stop processing
                    return false;
                }

                --retry;
            }

            return false;
        }

        /// <summary>
        /// Writes the URL into the factory; DataDownloader.CheckNewDataAsync passes the company's
        /// alternative REST client URL here after each download.
        /// </summary>
        public void SetWebServiceUrl(string url)
        {
            mobileServiceFactory.WebServiceUrl = url;
        }

        /// <summary>
        /// Checks whether the configured web service can be reached.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        public async Task<bool> CheckConnectionAsync(CancellationToken token)
        {
            // The last test result and the time it was taken are cached in AppPreferences under
            // two fixed keys. With no stored time, the default DateTime.MinValue makes the age
            // huge, so the first call always probes.
            var resultTest = AppPreferences.Get("19FDB406-58E157AF-8DC6-4F3F-964F-409E7D286AB5", false);
            // Age of the cached result in minutes; Abs also treats a stored time in the future as
            // recent.
            var runtest = System.Math.Abs((AppPreferences.Get("19FDB406-71106355-4E42-49D9-8D77-CC5AD4639D7E", System.DateTime.MinValue) - System.DateTime.UtcNow).TotalMinutes);
            // A cached pass is reused for 10 minutes and a cached failure for 2. For example, a
            // failure 3 minutes old falls through and probes again, while a pass 3 minutes old
            // returns true at once.
            if (resultTest && runtest < 10)
            {
                return true;
            }
            else if (!resultTest && runtest < 2)
            {
                return false;
            }

            try
            {
                // Any exception from the probe counts as a failed test.
                resultTest = await this.WebService.ConnectivityTestAsync(token);
            }
            catch (System.Exception ex)
            {
                resultTest = false;
                log.Error(ex);
            }

            var passed = resultTest ? "passed" : "failed";
            log.Debug($"ConnectivityTest: {passed}");
            // Both the time and the outcome are saved after every probe, failures included, so the
            // 2-minute back-off starts from this call.
            AppPreferences.Save("19FDB406-71106355-4E42-49D9-8D77-CC5AD4639D7E", System.DateTime.UtcNow);
            AppPreferences.Save("19FDB406-58E157AF-8DC6-4F3F-964F-409E7D286AB5", resultTest);
            return resultTest;
        }

        /// <summary>
        /// Gets the data modification counter used for change detection.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        public Task<int> GetModificationCounterAsync(CancellationToken token)
        {
            // DataDownloader compares this value with its stored counter to decide whether to
            // download the session.
            return this.WebService.GetModificationCounterAsync(token);
        }

        /// <summary>
        /// Gets first (and only) vehicle object available for current user.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        public async Task<IVehicleSession> GetSessionAsync(string sessionId, int modificationCounter, CancellationToken token)
        {
            // The server returns the session compressed. ParseSession unpacks it and stamps it
            // with the local sessionId and the counter the caller passed, and yields null when the
            // server sent nothing.
            var session = await this.WebService.GetSessionAsync(modificationCounter, token);
            return CommunicationUtils.ParseSession(session, sessionId, modificationCounter);
        }

        public async Task<bool> SendPushNotificationTokenAsync(string token, CancellationToken cancellationToken)
        {
            try
            {
                // The wake lock is named after the call and released in finally, so it is dropped
                // even when the request throws.
                this.alarmProvider.WakeLock("SendPushNotificationToken");
                return await this.WebService.SendPushNotificationTokenAsync(token, cancellationToken);
            }
            finally
            {
                this.alarmProvider.WakeUnlock("SendPushNotificationToken");
            }
        }

        public async Task<Tuple<DrivingState, DateTimeOffset>> GetLastDrivingPeriodAsync(CancellationToken token)
        {
            try
            {
                this.alarmProvider.WakeLock("GetLastDrivingPeriod");
                var (state, since) = await this.WebService.GetLastDrivingPeriodAsync(token);
                // Converts the service's tuple result into a Tuple to match this method's return
                // type.
                return Tuple.Create(state, since);
            }
            finally
            {
                this.alarmProvider.WakeUnlock("GetLastDrivingPeriod");
            }
        }

        public async Task RecalculateSessionAsync(CancellationToken token)
        {
            // Awaited, so exceptions from the server call reach the caller.
            await this.WebService.RecalculateSessionAsync(token);
        }
    }
}
