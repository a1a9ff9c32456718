/*
 * Ties the device services together for the running application. Run attaches handlers to GPS,
 * synchronization, log-on and notification events, then replays the current log-on and
 * synchronization state. Halt closes GPS, stops the logfile handler and logs out, while Dispose
 * detaches the handlers. After log-on the engine restores the driving state and starts
 * synchronization. Each completed synchronization applies the configuration to the sync and GPS
 * intervals, pushes tours and messages awaiting confirmation to the dialog, and refreshes the
 * status text. Confirmations from the dialog go back through the internet communication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Business.M4A.Processes
{
    // A IExecutionEngine implementation consists of composite classes which implements different parts of a task.
    internal class M4AExecutionEngine : IExecutionEngine
    {
        #region Log

        private static readonly ILog log = LogManager.GetLogger(typeof (M4AExecutionEngine));

        #endregion

        #region private Variables

        private readonly IM4ALogOnProcess logonProcess;
        private readonly IM4ANotifyInteraction internalNotificationDialog;
        private readonly IInternetCommunication internetCommunication;
        private readonly IGps gpsProvider;
        private readonly IDatabase database;
        private readonly GeofenceManager geofenceManager;
        private readonly ILogfileHandler logfileHandler;
        private readonly ILogProvider logProvider;
        private readonly IDrivingStatus drivingStatus;
        private readonly IAlarmProvider alarmProvider;
        private readonly IApplicationInfoProvider applicationInfoProvider;

        #endregion

        /// <summary>
        /// The status, dialog and geofence manager parameters are optional. A null status or dialog
        /// makes the engine skip the related updates.
        /// </summary>
        public M4AExecutionEngine(
            IM4ALogOnProcess logonProcess, 
            IInternetCommunication internetCommunication, 
            IGps gpsProvider, 
            IDatabase database, 
            ILogfileHandler logfileHandler, 
            IDrivingStatus drivingStatus, 
            IAlarmProvider alarmProvider,
            IApplicationInfoProvider applicationInfoProvider,
            ILogProvider logProvider,
            IStatusInteraction status = null,
            IM4ANotifyInteraction internalNotificationDialog = null,
            GeofenceManager geofenceManager = null)
        {
            this.logonProcess = logonProcess;
            this.internalNotificationDialog = internalNotificationDialog;
            this.internetCommunication = internetCommunication;
            this.gpsProvider = gpsProvider;
            this.database = database;
            this.logfileHandler = logfileHandler;
            this.drivingStatus = drivingStatus;
            this.alarmProvider = alarmProvider;
            this.geofenceManager = geofenceManager;
            Status = status;
            this.applicationInfoProvider = applicationInfoProvider;
            this.logProvider = logProvider;

        }
        #region private Variables

        /// <summary>
        /// Receives GPS, connection, login, autostart and vehicle text updates. Every use is
        /// guarded against null.
        /// </summary>
        private IStatusInteraction Status { get; }
        #endregion
        #region Methods

        public void Boot(string[] startupParameters)
        {
        }

        /// <summary>
        /// Each part is wired only when its service exists. Handlers are attached before the
        /// current state is replayed, so changes during startup reach them.
        /// </summary>
        public void Run()
        {
            log.DebugFormat("Run start {0}", applicationInfoProvider.DeviceId);

            if (logProvider != null)
            {
                logProvider.UserId = applicationInfoProvider.DeviceId;
            }

            if (gpsProvider != null)
            {
                // Handlers are attached before Open so that state changes raised while opening
                // reach them. The state is then pushed to the status once directly.
                gpsProvider.GpsStateChanged += GpsGpsStateChanged;
                gpsProvider.LocationChanged += GpsLocationChanged;
                gpsProvider.Open();
                Status?.UpdateGpsInformation(gpsProvider.GpsState);
            }

            if (internetCommunication != null)
            {
                internetCommunication.SynchronizationOccurred += InternetCommunicationSynchronizationOccurred;
                internetCommunication.SynchronizationFailed += InternetCommunicationSynchronizationFailed;

                //start synchronisation at startup if logged in (auto login), the first synchronization will be started in LogonProcessOnLoginStateChanged
                if (internetCommunication.LoggedIn)
                {
                    InternetCommunicationSynchronizationOccurred(null, null);
                }
            }

            if (logonProcess != null)
            {
                logonProcess.LoginStateChanged += LogonProcessOnLoginStateChanged;
                // Replaying the handler with the current state starts synchronization when the
                // user is already logged in, or requests a login when logged out.
                LogonProcessOnLoginStateChanged(null, EventArgs.Empty); //trigger possible logonProgress
            }

            if (internalNotificationDialog != null)
            {
                internalNotificationDialog.MessageConfirmed += NotificationMessageConfirmed;
                internalNotificationDialog.TourConfirmed += NotificationTourConfirmed;
            }

            log.Debug("Run ends");
        }

        public void Halt()
        {
            log.Debug("Halt");

            gpsProvider?.Close();

            logfileHandler?.Halt();

            // The login handler is detached before LogOut. If logging out raises
            // LoginStateChanged, the LoggedOut branch therefore does not request a new login.
            if (logonProcess != null)
            {
                logonProcess.LoginStateChanged -= LogonProcessOnLoginStateChanged;
            }
            logonProcess?.LogOut(LogOutType.DsNotAvailable);
        }
        
        /// <summary>
        /// Only detaches handlers and disposes the logfile handler. Closing GPS and logging out are
        /// left to Halt.
        /// </summary>
        public void Dispose()
        {
            log.Debug("Dispose");
            if (gpsProvider != null)
            {
                gpsProvider.GpsStateChanged -= GpsGpsStateChanged;
                gpsProvider.LocationChanged -= GpsLocationChanged;
            }

            if (internetCommunication != null)
            {
                internetCommunication.SynchronizationOccurred -= InternetCommunicationSynchronizationOccurred;
                internetCommunication.SynchronizationFailed -= InternetCommunicationSynchronizationFailed;
            }

            if (logonProcess != null)
            {
                logonProcess.LoginStateChanged -= LogonProcessOnLoginStateChanged;
            }

            if (internalNotificationDialog != null)
            {
                internalNotificationDialog.MessageConfirmed -= NotificationMessageConfirmed;
                internalNotificationDialog.TourConfirmed -= NotificationTourConfirmed;
            }

            logfileHandler?.Dispose();
        }

        #endregion


        #region CompositeEvents

        /// <summary>
        /// Positions are stored only while logged in, and the write is queued onto the database
        /// thread. Without a database, the position is dropped. Coordinates are converted from
        /// double to decimal for the data set.
        /// </summary>
        private void GpsLocationChanged(object sender, LocationChangedEventArgs e)
        {
            if (internetCommunication != null && internetCommunication.LoggedIn)
            {
                database?.RunOnDatabaseThread(() =>
                {
                    IGpsPosition gpdPosition = e.Position;
                    log.DebugFormat("New gps position (Longitude:{0}, Latitude:{1}, Time:{2})",
                        gpdPosition.Longitude, gpdPosition.Latitude, gpdPosition.Time);
                    var gpsData = database.GpsDataSet.Create();
                    gpsData.Latitude = (decimal) gpdPosition.Latitude;
                    gpsData.Longitude = (decimal) gpdPosition.Longitude;
                    gpsData.Timestamp = gpdPosition.Time;
                    database.GpsDataSet.Add(gpsData);
                });
            }
        }

        private void GpsGpsStateChanged(object sender, GpsStateChangedEventArgs e)
        {
            Status?.UpdateGpsInformation(e.GpsState);
        }

        private void InternetCommunicationSynchronizationFailed(object sender, EventArgs e)
        {
            Status?.UpdateInternetConnectionStateInformation(false);
        }

        /// <summary>
        /// Runs for real state changes and once from Run with a null sender. Any state other than
        /// LoggedIn or LoggedOut only updates the status.
        /// </summary>
        private void LogonProcessOnLoginStateChanged(object sender, EventArgs eventArgs)
        {
            Status?.UpdateLoginState(logonProcess.LoginState);

            if (logonProcess.LoginState == LoginState.LoggedIn)
            {
                if (drivingStatus != null)
                {
                    // The flag turns the server call into a fallback. It runs only when no stored
                    // driving period was found or reading it threw.
                    bool drivingStatusRetrieved = false;

                    try
                    {
                        //try to get data from last synchronization
                        var drivingPeriod = database?.DrivingPeriodSet.FirstOrDefault();
                        if (drivingPeriod != null)
                        {
                            drivingStatus.InitDrivingState(drivingPeriod.Status, drivingPeriod.Timestamp.UtcDateTime);
                            drivingStatusRetrieved = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                    if (!drivingStatusRetrieved)
                    {
                        try
                        {
                            // A wake lock is held around the server call and released in finally,
                            // even when the call throws. On failure the exception is only logged,
                            // and InitDrivingState is not called.
                            alarmProvider?.WakeLock("GetLastDrivingPeriod");

                            DateTime lastDrivingPeriodTime;
                            drivingStatus.InitDrivingState(
                                internetCommunication.GetLastDrivingPeriod(out lastDrivingPeriodTime),
                                lastDrivingPeriodTime);
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex);
                        }
                        finally
                        {
                            alarmProvider?.WakeUnlock("GetLastDrivingPeriod");
                        }
                    }
                }
                // Synchronization starts whether or not the driving state could be restored.
                internetCommunication.StartDataSynchronization();
            }
            else if (logonProcess.LoginState == LoginState.LoggedOut)
            {
                // A logged-out state immediately leads to another login request.
                logonProcess.LoginRequest(true);
            }
        }

        /// <summary>
        /// Runs after each successful synchronization, and directly from Run when the user is
        /// already logged in.
        /// </summary>
        private void InternetCommunicationSynchronizationOccurred(object sender, EventArgs e)
        {
            Status?.UpdateInternetConnectionStateInformation(true);

            var configuration = internetCommunication.AccessConfiguration();

            // Five minutes stays in effect only when no configuration is available. Otherwise the
            // configured DataTransportTimeSpan replaces it.
            var dataTransportTimeSpan = TimeSpan.FromMinutes(5);

            if (configuration != null)
            {
                dataTransportTimeSpan = configuration.DataTransportTimeSpan;

                if (gpsProvider != null)
                {
                    gpsProvider.UpdateInterval = configuration.SaveLocationMessagesTimeSpan;
                }
                Status?.UpdateAutostartState(configuration.ApplicationAutostart);
            }

            internetCommunication.SynchronizationInterval = dataTransportTimeSpan;

            if (internalNotificationDialog != null)
            {
                var tourData = internetCommunication.AccessTourToConfirm();
                // A null tour result becomes an empty list, so the dialog's tour info is cleared.
                var tourList = tourData != null ? tourData.ToList() : new List<ITour>(0);
                if (tourList.Any())
                {
                    internalNotificationDialog.NotifyTours(tourList);
                }
                else
                {
                    internalNotificationDialog.ClearTourInfo();
                }

                // messages is null when there is no message data, and templates is null without a
                // configuration. Both are passed on unchanged.
                var messages = internetCommunication.AccessMessageData()?.Where(m => m.NeedsConfirmation).ToList();

                var templates = configuration?.MessageTemplates;

                internalNotificationDialog.NotifyNewMessage(messages, templates);
            }

            if (Status != null)
            {
                // The vehicle session feeds both the log provider's contact details and the status
                // text. It is read only when a status interaction exists.
                var session = internetCommunication.GetVehicleSession();
                if (session != null)
                {
                    // Any exception while building the log provider strings, for example from a
                    // null Vehicle, Company or Driver, is caught and ignored here.
                    try
                    {
                        if (logProvider != null)
                        {
                            logProvider.Contact = $"{session.SessionId} {session.Vehicle.Login} {session.Vehicle.Company.CompanyId}";
                            logProvider.Descritpiton = $"{session.Vehicle.LicenseNumber} {session.Vehicle.Company.Name} {session.Driver.FirstName} {session.Driver.LastName}";
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Builds the first initial, last name and licence number. FirstName "Alpha",
                    // LastName "Beta" and LicenseNumber "AB-123" give "A. Beta - AB-123". Missing
                    // names leave only the separators, as in ". - AB-123".
                    var vehicle = string.IsNullOrEmpty(session.Driver?.FirstName) ? string.Empty : session.Driver.FirstName.Substring(0, 1);
                    vehicle += ". ";
                    vehicle += string.IsNullOrEmpty(session.Driver?.LastName) ? string.Empty : session.Driver.LastName;
                    vehicle += " - ";
                    vehicle += session.Vehicle.LicenseNumber;

                    Status.Information = vehicle;
                }
            }

        }

        /// <summary>
        /// Forwards the dialog's confirmation of a tour, by its id, through the internet
        /// communication.
        /// </summary>
        private void NotificationTourConfirmed(object sender, TourConfirmationEventArgs e)
        {
            internetCommunication.AcknowledgeTour(e.Id);
        }

        /// <summary>
        /// Forwards the dialog's confirmation of a text message, by its id, in the same way.
        /// </summary>
        private void NotificationMessageConfirmed(object sender, TextMessageEventArgs e)
        {
            internetCommunication.AcknowledgeMessage(e.Id);
        }


        #endregion
    }
}
