/*
 * Adapts a WCF MobileServiceClient that offers only Begin/End operation pairs to the
 * IMobileServiceEx interface, in blocking and Task-returning forms. Every operation starts a task
 * on the injected TaskFactory that calls Begin with no callback and then End, which holds that
 * task's thread until the reply arrives; blocking members wait on the task, and the Async members
 * hand it back. All operations share the client and service fields, which point at one client
 * object that the constructor builds and that OnError replaces after a failure or a connectivity
 * timeout. The binding and endpoint stored by the constructor are reused for every replacement
 * client.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.WcfMobileService;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts.Logger;


namespace Pelbevio.InTouch.Common.WcfMobileService
{
    /// <summary>
    /// Wraps the WCF client's Begin/End pairs in synchronous and Task-based calls. After any
    /// failure it discards the client and builds a new one.
    /// </summary>
    class MobileServiceWrapper : IMobileServiceEx
    {
        /// <summary>
        /// Dereferenced in the constructor's first statement after assignment, so a null logger
        /// makes construction throw a NullReferenceException.
        /// </summary>
        private readonly ILog log;
        /// <summary>
        /// Runs every service call, the constructor's client creation and the replacement client
        /// built in OnError. Only the abort/close step in OnError uses Task.Run instead.
        /// </summary>
        private readonly TaskFactory taskFactory;
        private TimeSpan Timeout { get; }

        public MobileServiceWrapper(System.ServiceModel.Channels.Binding binding, EndpointAddress endpoint, TaskFactory factory, ILog log)
        {
            this.log = log;
            // Binding and endpoint are written through their string forms, so the log shows which
            // endpoint this wrapper talks to.
            this.log.DebugFormat("new MobileServiceWrapper {0} {1}", binding, endpoint);
            this.taskFactory = factory;
            // Kept so that OnError can build a replacement client with exactly the same
            // configuration as the first one.
            this.binding = binding;
            this.endpoint = endpoint;

            // Used only by ConnectivityTest; the other synchronous calls block on .Result with no
            // upper limit.
            Timeout = TimeSpan.FromSeconds(75);


            // The client is built on the injected task factory and the constructor blocks until it
            // exists, so the factory must not be null and must not need the calling thread to make
            // progress.
            service = client = taskFactory.StartNew(() =>
                {
                // If building the client throws, the constructor's .Result rethrows it wrapped in
                // an AggregateException and no wrapper instance is produced.
                return new MobileServiceClient(binding, endpoint);                    
                }).Result;            
        }

        private readonly System.ServiceModel.Channels.Binding binding;
        private readonly EndpointAddress endpoint;

        /// <summary>
        /// client and service are always assigned in one statement, so they hold the same object.
        /// client gives access to State, InnerChannel and Abort for diagnostics and reset, while
        /// service is the interface the Begin/End calls go through.
        /// </summary>
        private MobileServiceClient client;
        private Pelbevio.InTouch.DataAccess.WcfMobileService.IMobileService service;

        #region IMobileService Members

        /// <summary>
        /// Each synchronous call follows the same pattern: Begin and End run on the task factory
        /// and the caller blocks on .Result. A failure resets the client and is then rethrown,
        /// wrapped in an AggregateException by .Result.
        /// </summary>
        public bool SendGpsDatas(byte[] csvListCompressed)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        // Begin gets null for both the callback and the state, and End follows at
                        // once. The factory thread therefore stays blocked for the whole round
                        // trip.
                        IAsyncResult res = service.BeginSendGpsDatas(csvListCompressed, null, null);
                        var ret = service.EndSendGpsDatas(res);
                        return ret;
                    }
                    catch (Exception error)
                    {
                        // OnError runs before the rethrow, so its abort/close step, which can wait
                        // up to 15 seconds, delays the moment the caller sees the failure.
                        OnError(error);
                        // The bare throw keeps the original stack trace on the exception that
                        // .Result then wraps.
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The session, timestamp and status are forwarded unchanged, and the server's boolean is
        /// returned as is.
        /// </summary>
        public bool SendDrivingPeriod(string session, DateTimeOffset timestamp, int status)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendDrivingPeriod(session, timestamp, status, null, null);
                        return service.EndSendDrivingPeriod(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// When the last two optional arguments are omitted, they reach the service as null rather
        /// than as empty strings.
        /// </summary>
        public bool SendStationStatusAdv(string session, int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string serialized=null, string loadingUnitsExchange=null)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendStationStatusAdv(session, tour, station, timestamp, status, detailXml, wab1, wab2, serialized, loadingUnitsExchange, null, null);
                        return service.EndSendStationStatusAdv(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// Here detailXml comes before status, the reverse of SendStationStatusAdv. Both methods
        /// pass their arguments in their own declared order, so callers must match each signature.
        /// </summary>
        public bool SendTourStatus(string session, int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendTourStatus(session, tour, timestamp, detailXml, status, confirm, customData, null, null);
                        return service.EndSendTourStatus(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The Guid and the confirm flag are passed through untouched. No local check is made on
        /// either.
        /// </summary>
        public bool SendMessageStatus(string session, DateTimeOffset timestamp, int status, Guid guid, bool confirm)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendMessageStatus(session, timestamp, status, guid, confirm, null, null);
                        return service.EndSendMessageStatus(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The message text is sent as given, and an empty or null text is not filtered here.
        /// </summary>
        public bool SendMessage(string session, string text, DateTimeOffset timestamp, Guid guid)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendMessage(session, text, timestamp, guid, null, null);
                        return service.EndSendMessage(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        public bool SendPushNotificationToken(string sessionId, string token)
        {
            // Written on the caller's thread before the task starts, and it records only the
            // method name. Neither the session nor the token is logged.
            log.DebugFormat("SendPushNotificationToken");
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginSendPushNotificationToken(sessionId, token, null, null);
                        return service.EndSendPushNotificationToken(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The counter comes back from the server unchanged, and on failure no default value is
        /// returned because the exception propagates.
        /// </summary>
        public int GetModificationCounter(string session)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginGetModificationCounter(session, null, null);
                        return service.EndGetModificationCounter(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The byte array is returned exactly as the End call delivers it. No decompression happens
        /// in this method.
        /// </summary>
        public byte[] GetNewToursCompressed(string session, int modificationCounter)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginGetNewToursCompressed(session, modificationCounter, null, null);
                        var ret = service.EndGetNewToursCompressed(res);
                        return ret;
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        public bool LoggedIn(string session)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        // Reads client at the moment the task runs, so after a reset this is the
                        // replacement client's channel. If InnerChannel is not an IClientChannel,
                        // the cast yields null and the log line is skipped.
                        var channel = (client.InnerChannel as IClientChannel);
                        if (channel != null)
                        {
                            // Diagnostic log of the channel state before the call; the "OnError"
                            // wording in the message is not tied to an error here.
                            log.DebugFormat("OnError InnerChannel SessionId {0} OutputSession {1} InputSession {2} Via {3} LocalAddress {4} State {5}",
                                channel.SessionId, channel.OutputSession?.Id, channel.InputSession?.Id, channel.Via, channel.LocalAddress, channel.State);
                        }

                        IAsyncResult res = service.BeginLoggedIn(session, null, null);
                        return service.EndLoggedIn(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The returned string is passed back to the caller without being inspected.
        /// </summary>
        public string LoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginLoginAdv(company, companyPin, vehicleLogin, driverLogin, vehiclePin, deviceId, simId, version, forceLogin, null, null);
                        return service.EndLoginAdv(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        public bool VerifyCompany(int company, int companyPin, out string url)
        {
            // An out parameter cannot be captured by a lambda, so the result goes through a local
            // and is copied out after the task has finished.
            string urlLocal = string.Empty;
            var ret = taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginVerifyCompany(company, companyPin, null, null);
                        return service.EndVerifyCompany(out urlLocal, res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
            // Reached only when .Result did not throw, so url receives the server's value only
            // after a successful call.
            url = urlLocal;
            return ret;
        }

        public bool LogoutSession(string session)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginLogoutSession(session, null, null);
                        return service.EndLogoutSession(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// Takes the same credentials as LoginAdv but without the SIM, version and forceLogin
        /// arguments, and returns the server's string unchanged.
        /// </summary>
        public string CheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        var async = service.BeginCheckDuplicatedLogin(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, device,
                            null, null);
                        return service.EndCheckDuplicatedLogin(async);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        public int GetLastDrivingPeriod(string sessionStr, out DateTimeOffset sinceTime)
        {
            // The local is only there so the lambda can assign it; its starting value is
            // overwritten whenever the call succeeds.
            var sinceTimeLocal = (DateTimeOffset)DateTime.Now;
            var ret = taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginGetLastDrivingPeriod(sessionStr, null, null);
                        return service.EndGetLastDrivingPeriod(out sinceTimeLocal, res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
            // The server's offset is converted to the device's local time before it is handed
            // back.
            sinceTime = sinceTimeLocal.LocalDateTime;
            // The int result is returned as received. Only the time value is adjusted to local
            // time.
            return ret;
        }

        /// <summary>
        /// The nullable ids and messageGuid go to the service as they are, so null stays null on
        /// the wire.
        /// </summary>
        public string AddFile(string session, Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginAddFile(session, guid, checksum, filename, type, tonr, tanr, stnr, length, messageGuid, null, null);
                        return service.EndAddFile(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// Only the session, file Guid and url are sent. Matching this Guid to an earlier AddFile
        /// call is left to the caller.
        /// </summary>
        public bool UploadFileFinished(string session, Guid guid, string url)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult res = service.BeginUploadFileFinished(session, guid, url, null, null);
                        return service.EndUploadFileFinished(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        /// <summary>
        /// The file is identified only by session and Guid, and the server's boolean is returned
        /// unchanged.
        /// </summary>
        public bool DeleteFile(string session, Guid guid)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        var res = service.BeginDeleteFile(session, guid, null, null);
                        return service.EndDeleteFile(res);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                }).Result;
        }

        #endregion

        public bool ConnectivityTest()
        {
            // The task is kept rather than read through .Result so that the wait below can be
            // bounded by Timeout.
            var res = taskFactory.StartNew(() =>
                {
                    try
                    {                        
                        var channel = (client.InnerChannel as IClientChannel);
                        if (channel != null)
                        {
                            // The extra {6} argument logs the channel object's own string form as
                            // well as its individual properties.
                            log.DebugFormat("ConnectivityTest InnerChannel SessionId {0} OutputSession {1} InputSession {2} Via {3} LocalAddress {4} State {5} inner {6}",
                                channel.SessionId, channel.OutputSession?.Id, channel.InputSession?.Id, channel.Via, channel.LocalAddress, channel.State, channel);
                        }

                        IAsyncResult mobRes = service.BeginConnectivityTest(null, null);
                        return service.EndConnectivityTest(mobRes);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                });
            // The only call with a time limit: after 75 seconds it reports a TimeoutException and
            // resets the client, while the service call itself may keep running.
            if (!res.Wait(Timeout))
            {
                // The message embeds Timeout's string form, for example 00:01:15 for 75 seconds.
                var timeoutError = new TimeoutException(string.Format("Webservice connectivity test hasn't finished before timeout {0}", Timeout));
                OnError(timeoutError);
                throw timeoutError;                
            }

            // After a successful Wait, Result returns the completed value without blocking again.
            return res.Result;
        }

        #region IMobileServiceEx Members

        /// <summary>
        /// The asynchronous variants return the task itself, so errors show up when the task is
        /// awaited; the client is still reset first.
        /// </summary>
        public Task<string> LoginAdvAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device,
            string sim, string version, bool forceLogin)
        {
            // Same calls as LoginAdv, but the task is returned unblocked. Awaiting it rethrows the
            // original exception, while reading .Result wraps it in an AggregateException.
            return taskFactory.StartNew(() =>
            {
                try
                {
                    var ar = service.BeginLoginAdv(company, companyPin, vehicleLogin, driverLogin, vehiclePin, device,
                        sim, version, forceLogin, null, null);
                    return service.EndLoginAdv(ar);
                }
                catch (Exception error)
                {
                    OnError(error);
                    throw;
                }
            });
        }

        /// <summary>
        /// The tuple's first item is the service's boolean, and the second is the url it returned
        /// through its out parameter.
        /// </summary>
        public Task<Tuple<bool, string>> VerifyCompanyAsync(int company, int companyPin)
        {
            return taskFactory.StartNew(() =>
            {
                try
                {
                    var async = service.BeginVerifyCompany(company, companyPin, null, null);
                    // Calls the private helper instead of the service directly, because an out
                    // argument cannot be passed from inside this lambda to the task's result.
                    return EndVerifyCompany(async);
                }
                catch (Exception error)
                {
                    OnError(error);
                    throw;
                }
            });
        }

        public Task<bool> LogoutSessionAsync(string session)
        {
            return taskFactory.StartNew(() =>
            {
                try
                {
                    var async = service.BeginLogoutSession(session, null, null);
                    // Logs nothing before the call, and unlike the blocking variants the caller is
                    // not held while the call runs.
                    return service.EndLogoutSession(async);
                }
                catch (Exception error)
                {
                    OnError(error);
                    throw;
                }
            });
        }

        public Task<bool> LoggedInAsync(string session)
        {
            return taskFactory.StartNew(() =>
            {
                try
                {
                    var async = service.BeginLoggedIn(session, null, null);
                    // Unlike the blocking LoggedIn, this variant writes no channel diagnostics
                    // before calling the service.
                    return service.EndLoggedIn(async);
                }
                catch (Exception error)
                {
                    OnError(error);
                    throw;
                }
            });
        }

        public Task<string> GetClientUrlAsync(int company)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        IAsyncResult ar = service.BeginGetClientUrl(company, null, null);
                        // The url string from the server is returned unchanged, and this class
                        // offers no blocking counterpart for it.
                        return service.EndGetClientUrl(ar);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                });
        }

        public Task<string> CheckDuplicatedLoginAsync(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin,
            string device)
        {
            return taskFactory.StartNew(() =>
                {
                    try
                    {
                        var async = service.BeginCheckDuplicatedLogin(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin,
                            device, null, null);
                        // Same arguments and result as CheckDuplicatedLogin, but delivered through
                        // the returned task.
                        return service.EndCheckDuplicatedLogin(async);
                    }
                    catch (Exception error)
                    {
                        OnError(error);
                        throw;
                    }
                });
        }

        #endregion

        /// <summary>
        /// Turns the out parameter of EndVerifyCompany into a tuple so that it can be returned from
        /// a Task.
        /// </summary>
        private Tuple<bool,string> EndVerifyCompany(IAsyncResult arg)
        {
            string url;
            // The out parameter guarantees url is assigned once EndVerifyCompany returns, so the
            // tuple always holds the server's value in its second item.
            return new Tuple<bool, string>(service.EndVerifyCompany(out url, arg), url);
        }

        /// <summary>
        /// Logs the channel state, aborts and closes the failed client (waiting at most 15
        /// seconds), then builds a replacement on the task factory without waiting for it. Any
        /// error inside this method is logged and swallowed, so the original exception still
        /// propagates.
        /// </summary>
        private void OnError(Exception exception)
        {            
            try
            {
                // Reads client.State before the null-conditional check on the next line; if client
                // is null the exception is caught by the outer handler.
                log.DebugFormat("OnError State {0}", client.State);
                // The null-conditional guards only the InnerChannel access on this line.
                var channel = (client?.InnerChannel as IClientChannel);
                if (channel != null)
                {
                    log.DebugFormat("OnError InnerChannel SessionId {0} OutputSession {1} InputSession {2} Via {3} LocalAddress {4} State {5} inner {6}",
                        channel?.SessionId, channel?.OutputSession?.Id, channel?.InputSession?.Id, channel?.Via, channel?.LocalAddress, channel?.State, channel);
                }

                // Captures the client that failed, because the field is swapped for a new client
                // further down.
                var prevService = client;
                // Task.Run uses the default scheduler rather than the injected factory, so closing
                // the old client does not depend on that factory having a free thread.
                var res = Task.Run(() =>
                    {
                        try
                        {
                            // Abort is called first, and the channel captured before the abort is
                            // then compared with the client's current InnerChannel. A difference
                            // is only logged.
                            prevService.Abort();                            
                            if (channel != prevService.InnerChannel)
                            {
                                log.DebugFormat("OnError InnerChannel diffirent");
                            }

                            if (channel != null)
                            {
                                log.DebugFormat("OnError InnerChannel SessionId {0} OutputSession {1} InputSession {2} Via {3} LocalAddress {4} State {5} inner {6}",
                                    channel.SessionId, channel.OutputSession?.Id, channel.InputSession?.Id, channel.Via, channel.LocalAddress, channel.State, channel);

                                // Close is called on the channel captured before the abort, after
                                // its state has been logged again.
                                channel.Close();
                            }
                            log.DebugFormat("OnError Close end");
                        }
                        catch (Exception error)
                        {
                            // Every error from Abort or Close is caught here, so this task never
                            // faults and Wait below cannot throw because of it.
                            log.Error(error);
                        }
                    }).Wait(15000);
                // res is true when the cleanup finished within 15000 ms and false otherwise. On
                // false, the cleanup keeps running in the background while this method continues.
                log.DebugFormat("Close finished {0}", res);

                // If building the replacement throws, the exception stays on this task, which
                // nothing observes. No log line is written, and the fields keep the aborted
                // client.
                taskFactory.StartNew(() =>
                    {
                        // Not awaited, so a call that arrives right after an error may still use
                        // the aborted client until this replacement has run.
                        service = client = new MobileServiceClient(binding, endpoint);
                        log.DebugFormat("New webservice created");
                    });

                // The original exception is logged only after the reset work has been started, so
                // it appears after the diagnostic and close lines.
                log.Error(exception);
            }
            catch (Exception e)
            {
                // Logging or reset failures end up here and are not rethrown, so the caller's own
                // exception stays the one that propagates.
                log.Error("OnError Inner error");
                log.Error(e);
            }
        }
    }
}
