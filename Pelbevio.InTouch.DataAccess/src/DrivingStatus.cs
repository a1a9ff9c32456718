/*
 * Tracks the vehicle's current driving state and its timestamp, and reports changes to subscribers
 * through DrivingStateChanged. StartAsync hooks the log-on process; on each login-state change the
 * state is restored from the newest stored driving period of the current session and then
 * reconciled in the background against the server's last driving period. Changes made through
 * SetCurrentDrivingStateAsync are stored as a new driving period at the current GPS position, and
 * a synchronization is triggered. Halt unhooks the log-on process and drops all
 * DrivingStateChanged subscribers.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;

namespace Pelbevio.InTouch.DataAccess
{
    internal class DrivingStatus : StartableTaskBase, IDrivingStatus
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DrivingStatus));

        private readonly IDatabase database;

        private readonly ICommunicationService communication;

        private readonly ILogOnProcess logOnProcess;

        private readonly IDataAccessContext dataAccessContext;

        private readonly IDataRepositoryChangeTrigger changeTrigger;

        private readonly IGps gpsProvider;

        public event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

        public event EventHandler DrivingStateDialogRequested;

        public DrivingStatus(IDatabase database, ILogOnProcess logOnProcess, ICommunicationService communication, IDataAccessContext dataAccessContext, IDataRepositoryChangeTrigger changeTrigger, IGps gpsProvider)
        {
            this.database = database;
            this.logOnProcess = logOnProcess;
            this.communication = communication;
            this.dataAccessContext = dataAccessContext;
            this.changeTrigger = changeTrigger;
            this.gpsProvider = gpsProvider;
        }

        public InTouchService.Contracts.DrivingState CurrentDrivingState { get; private set; }

        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Does nothing when the state is unchanged, so repeating the same state neither stores a
        /// period nor raises an event; the timestamp is updated only together with a state change.
        /// </summary>
        public async Task SetCurrentDrivingStateAsync(InTouchService.Contracts.DrivingState newDrivingState, DateTimeOffset timestamp)
        {
            if (this.CurrentDrivingState != newDrivingState)
            {
                this.CurrentDrivingState = newDrivingState;
                this.Timestamp = timestamp;

                // The period is stored before subscribers are notified, and it carries the state
                // and timestamp just assigned.
                await this.LogStateChangeAsync();

                this.OnDrivingStateChanged(new DrivingStateEventArgs(this.CurrentDrivingState, this.Timestamp));
            }
        }

        public void RequestDrivingStateDialog()
        {
            this.DrivingStateDialogRequested.PostEvent(this, EventArgs.Empty);
        }

        public override Task StartAsync()
        {
            this.logOnProcess.LoginStateChanged += this.LogOnProcessOnLoginStateChanged;

            // Runs the handler once right away, so a session already logged in before start is
            // picked up without waiting for the next login-state change.
            this.LogOnProcessOnLoginStateChanged(null, EventArgs.Empty);

            return Task.CompletedTask;
        }

        public override void Halt()
        {
            this.logOnProcess.LoginStateChanged -= this.LogOnProcessOnLoginStateChanged;
            // Setting the event to null removes every DrivingStateChanged subscriber, so after a
            // restart subscribers must attach again.
            this.DrivingStateChanged = null;
        }

        protected virtual void OnDrivingStateChanged(DrivingStateEventArgs ea)
        {
            this.DrivingStateChanged.PostEvent(this, ea);
        }

        private void LogOnProcessOnLoginStateChanged(object sender, EventArgs eventArgs)
        {
            if (this.logOnProcess.LoginState == LoginState.LoggedIn)
            {
                try
                {
                    var sessionId = this.dataAccessContext.SessionId;

                    if (sessionId != null)
                    {
                        // Picks the stored period with the latest timestamp among those of the
                        // current session; no match leaves the state as it was and raises no
                        // event.
                        IDrivingPeriodEx period = this.database?.DrivingPeriodSet.OrderByDescending(p => p.Timestamp).FirstOrDefault(p => p.SessionId == sessionId);
                        if (period != null)
                        {
                            this.CurrentDrivingState = period.Status;
                            this.Timestamp = period.Timestamp;

                            this.OnDrivingStateChanged(new DrivingStateEventArgs(this.CurrentDrivingState, this.Timestamp));
                        }

                        // The server download starts whether or not a local period was found.
                        this.StartLastPeriodDownload();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            else
            {
                // Logged out: the state becomes Disconnected without raising DrivingStateChanged,
                // and the MinValue timestamp lets any server period fetched after the next login
                // replace it.
                this.CurrentDrivingState = InTouchService.Contracts.DrivingState.Disconnected;
                this.Timestamp = DateTimeOffset.MinValue;
            }
        }

        /// <summary>
        /// Retrieves the LastDrivingPeriod data from server and sets current state if current state is outdated.
        /// </summary>
        /// <remarks>
        /// The function will retry on connection error until a successful communication or three attempts
        /// </remarks>
        private void StartLastPeriodDownload()
        {
            Task.Run(async () =>
            {
                int retryCounter = 3;
                // Post-decrement gives three passes (counter 3, 2, 1); each failed or skipped pass
                // waits ten seconds before the next.
                while (retryCounter-- > 0)
                {
                    try
                    {
                        // A blank session id uses up an attempt without calling the server.
                        if (!string.IsNullOrWhiteSpace(this.dataAccessContext.SessionId))
                        {
                            var (state, timestamp) =
                                await this.communication.GetLastDrivingPeriodAsync(CancellationToken.None);

                            // Only a server period newer than the known one wins, e.g. a server
                            // entry stamped 10:05 replaces a local one stamped 10:00, but not the
                            // reverse.
                            if (timestamp > this.Timestamp)
                            {
                                this.CurrentDrivingState = state;
                                this.Timestamp = timestamp;

                                this.OnDrivingStateChanged(new DrivingStateEventArgs(this.CurrentDrivingState,
                                    this.Timestamp));
                            }

                            // Any completed call ends the retries, even when the server period was
                            // older and nothing changed.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex);
                    }

                    //Delay before retrying
                    await Task.Delay(TimeSpan.FromSeconds(10));
                }
            });
        }

        private async Task LogStateChangeAsync()
        {
            var newDrivingPeriod = this.database.DrivingPeriodSet.Create(this.gpsProvider.Position.ToTuple());
            newDrivingPeriod.Timestamp = this.Timestamp;
            newDrivingPeriod.Status = this.CurrentDrivingState;
            await this.database.DrivingPeriodSet.AddAsync(newDrivingPeriod);

            // Synchronization is triggered only after the new period has been added.
            this.changeTrigger.TriggerSynchronization();
        }
    }
}
