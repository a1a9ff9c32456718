/*
 * Runs as an Android foreground service that shows the app's ongoing status in the notification
 * bar. It also implements IStatusInteraction and registers itself under that interface in
 * BeforeStart, so components resolved from the Autofac container can push GPS, connection and
 * login state to it. OnCreate builds the main notification and starts the foreground. The GPS and
 * connection notifications are built on their first problem report and cancelled when the
 * condition clears. Repeated offline reports lead first to an error message box and then to a
 * scheduled process restart, and Halt removes the notifications.
 */
namespace Pelbevio.InTouch.Presentation.M4A
{
    using System;
    using System.Collections.Generic;

    using Android.App;
    using Android.Content;
    using Android.Graphics.Drawables;
    using Autofac;
    using Autofac.Core;
    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.InTouch.Presentation.IoC;
    using Pelbevio.InTouch.Presentation.M4A.Activities;
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Forms.Service;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

    /// <summary>
    /// The in touch service.
    /// </summary>
    [Service(Label = "InTouchService", Exported = false)]
    public class InTouchService : M4AApplicationRootService, IStatusInteraction
    {
        /// <summary>
        /// Distinct ids let the connection, GPS and main notifications exist side by side; Notify
        /// and Cancel with one id replace or remove only that notification.
        /// </summary>
        private const int ConnectionNotificationId = 10;

        private const int GpsNotificationId = 11;

        private const int MainNotificationId = 12;

        /// <summary>
        /// Small status bar icon used by the GPS notification; the connection and main
        /// notifications set their own.
        /// </summary>
        private static readonly int Icon = Resource.Drawable.GpsStatusleiste;

        /// <summary>
        /// Unix epoch; subtracting it from DateTime.UtcNow gives the milliseconds expected by
        /// Notification.Builder.SetWhen, e.g. one hour after the epoch yields 3600000.
        /// </summary>
        private static readonly DateTime Dt1970 = new DateTime(1970, 1, 1);

        /// <summary>
        /// Current text of the main notification; it is never set to null, so the Information
        /// setter can call Equals on it.
        /// </summary>
        private string information = string.Empty;
        /// <summary>
        /// Last reported GPS state; it starts at the enum's default value, so a first report equal
        /// to that default counts as no change and posts nothing.
        /// </summary>
        private GpsState gpsState;
        /// <summary>
        /// Null until the first connection report, so that first report always goes through the
        /// notification branch.
        /// </summary>
        private bool? connectionState;
        /// <summary>
        /// Consecutive offline reports since the last online one; the error message is shown above
        /// 10 and the restart is triggered at 20.
        /// </summary>
        private int connectionFailCounter;
        /// <summary>
        /// Time of the last online report, set at construction, so if no online report ever arrives
        /// the one-hour limit counts from service creation.
        /// </summary>
        private DateTime lastComunication = DateTime.Now;

        /// <summary>
        /// Built on the first offline report and then reused; later reports only refresh its time.
        /// </summary>
        private Notification.Builder connectionNotificationBuilder;
        private Notification.Builder gpsNotificationBuilder;
        private NotificationManager notificationManager;
        private Notification.Builder mainNotificationBuilder;
        /// <summary>
        /// Tracks which activity the main notification opens; it flips only on login or logout
        /// transitions, so the content intent is rebuilt once per change.
        /// </summary>
        private bool loggedin;

        /// <summary>
        /// Text shown in the main notification; setting it needs mainNotificationBuilder and
        /// notificationManager, which OnCreate creates.
        /// </summary>
        public string Information
        {
            get
            {
                return this.information;
            }

            set
            {
                // Null and unchanged values are ignored, so repeated identical updates post
                // nothing.
                if (value != null && !this.information.Equals(value))
                {
                    this.information = value;
                    this.mainNotificationBuilder.SetContentText(this.Information);
                    this.UpdateMainNotification(true);
                }
            }
        }

        public void UpdateDrivingStateInformation(DrivingState drivingState)
        {
        }

        public void UpdateGpsInformation(GpsState state)
        {
            Log.DebugFormat("UpdateGpsInformation new = {0} current = {1}", state, this.gpsState);

            // A repeated report of the same state returns early, so the notification is not
            // re-posted.
            if (this.gpsState == state)
            {
                return;
            }

            try
            {
                this.gpsState = state;
                var message = string.Empty;
                switch (state)
                {
                    // Usable GPS states remove any GPS warning and return without building or
                    // posting a notification.
                    case GpsState.Good:
                    case GpsState.Ok:
                    case GpsState.Updating:
                        this.notificationManager.Cancel(GpsNotificationId);
                        return;

                    case GpsState.Off:
                        message = this.GetString(Resource.String.GpsInfo_Off);
                        break;
                    case GpsState.Bad:
                    case GpsState.SensorUnavailable:
                    case GpsState.TimeOut:
                        message = this.GetString(Resource.String.GpsInfo_Unavailable);
                        break;
                }

                // States not listed in the switch keep an empty message but still reach the
                // posting below. The builder is created once here and reused for every later
                // report.
                if (this.gpsNotificationBuilder == null)
                {
                    this.gpsNotificationBuilder = new Notification.Builder(this);
                    this.gpsNotificationBuilder.SetOngoing(true);
                    this.gpsNotificationBuilder.SetContentTitle(this.GetString(Resource.String.GpsInfo_Title));

                    // Read drawable then convert it down to a bitmap otherwise newer versions of
                    // Android complain about using vector drawables in notifications
                    var bitmapDrawable = this.Resources.GetDrawable(Resource.Drawable.gps) as BitmapDrawable;
                    if (bitmapDrawable != null)
                    {
                        this.gpsNotificationBuilder.SetLargeIcon(bitmapDrawable.Bitmap);
                    }

                    this.gpsNotificationBuilder.SetSmallIcon(Icon);

                    // Tapping opens a task whose root GridMenuActivity is restarted, with
                    // OptionsActivity stacked on top; PendingIntent.GetActivities starts the array
                    // as a back stack, last intent in front. The component name is the lowercased
                    // namespace plus the type name.
                    var mainActivity = typeof(GridMenuActivity);
                    var resultIntent = new Intent[]
                                           {
                                               Intent.MakeRestartActivityTask(
                                                   new ComponentName(
                                                       Application.Context,
                                                       mainActivity.Namespace.ToLower() + "." + mainActivity.Name)),
                                               new Intent(Application.Context, typeof(OptionsActivity))
                                           };

                    this.gpsNotificationBuilder.SetContentIntent(
                        PendingIntent.GetActivities(Application.Context, 0, resultIntent, 0));
                }

                // Text and timestamp are refreshed on every posted report, so the notification
                // shows when the problem was last reported.
                this.gpsNotificationBuilder.SetContentText(message)
                    .SetWhen((long)(DateTime.UtcNow - Dt1970).TotalMilliseconds);

                this.notificationManager.Notify(GpsNotificationId, this.gpsNotificationBuilder.Notification);
            }
            catch (Exception ex)
            {
                // Failures are only logged; gpsState has already been updated, so the same state
                // is not tried again until it changes.
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The update internet connection state information.
        /// </summary>
        /// <param name="online">
        /// The online.
        /// </param>
        public void UpdateInternetConnectionStateInformation(bool online)
        {
            // The notification part runs only on a change or on the very first report; the
            // counting below runs for every report.
            if (!this.connectionState.HasValue || this.connectionState != online)
            {
                // only once
                try
                {
                    this.connectionState = online;
                    if (online)
                    {
                        this.notificationManager.Cancel(ConnectionNotificationId);
                    }
                    else
                    {
                        // Built on the first offline report and reused afterwards, with the same
                        // tap target and back stack as the GPS notification.
                        if (this.connectionNotificationBuilder == null)
                        {
                            this.connectionNotificationBuilder = new Notification.Builder(this);
                            this.connectionNotificationBuilder.SetOngoing(true);
                            this.connectionNotificationBuilder.SetContentTitle(
                                this.GetString(Resource.String.ConnectionProblem_Title));
                            this.connectionNotificationBuilder.SetContentText(
                                this.GetString(Resource.String.ConnectionProblem_Details));

                            // Read drawable then convert it down to a bitmap otherwise newer versions of
                            // Android complain about using vector drawables in notifications
                            var bitmapDrawable =
                                this.Resources.GetDrawable(Resource.Drawable.Verbindung) as BitmapDrawable;
                            if (bitmapDrawable != null)
                            {
                                this.connectionNotificationBuilder.SetLargeIcon(bitmapDrawable.Bitmap);
                            }

                            this.connectionNotificationBuilder.SetSmallIcon(Resource.Drawable.VerbindungStatusleiste);
                            var mainActivity = typeof(GridMenuActivity);
                            var resultIntent = new Intent[]
                                                   {
                                                       Intent.MakeRestartActivityTask(
                                                           new ComponentName(
                                                               Application.Context,
                                                               mainActivity.Namespace.ToLower() + "."
                                                               + mainActivity.Name)),
                                                       new Intent(Application.Context, typeof(OptionsActivity))
                                                   };

                            this.connectionNotificationBuilder.SetContentIntent(
                                PendingIntent.GetActivities(Application.Context, 0, resultIntent, 0));
                        }

                        // Each switch to offline re-posts the notification with a fresh time.
                        this.connectionNotificationBuilder.SetWhen(
                            (long)(DateTime.UtcNow - Dt1970).TotalMilliseconds);
                        this.notificationManager.Notify(
                            ConnectionNotificationId,
                            this.connectionNotificationBuilder.Notification);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            // Going online resets the failure counter and the one-hour timer and dismisses any
            // open error message box.
            if (online)
            {
                this.connectionFailCounter = 0;
                this.lastComunication = DateTime.Now;

                MessageBoxActivity.DismissMessageBox(MsgType.Error);
            }
            else
            {
                // Example: after an online report, the 11th offline report in a row calls
                // ShowMessageBox, and so does every later one; the 20th triggers a restart. An
                // hour with no online report triggers both, whatever the count.
                this.connectionFailCounter++;
                if (this.connectionFailCounter > 10
                    || this.lastComunication < DateTime.Now.AddHours(-1.0))
                {
                    MessageBoxActivity.ShowMessageBox(
                        MsgType.Error,
                        Application.Context.GetString(Resource.String.Manifest_ApplicationLabel), 
                        Application.Context.GetString(Resource.String.Notification_MsgConnectionError), 
                        null, 
                        null);
                }

                if (this.connectionFailCounter >= 20 || this.lastComunication < DateTime.Now.AddHours(-1.0))
                {
                    // Force Restart application
                    this.RestartApp();
                }
            }

            // Logs this app's total sent and received byte counts from TrafficStats together with
            // the state and the counter.
            Log.DebugFormat(
                "UpdateInternetConnectionStateInformation state={0} Tx bytes={1} Rx bytes={2} Fail {3}",
                online,
                Android.Net.TrafficStats.GetUidTxBytes(Android.OS.Process.MyUid()),
                Android.Net.TrafficStats.GetUidRxBytes(Android.OS.Process.MyUid()),
                this.connectionFailCounter);
        }


        /// <summary>
        /// Switches the activity the main notification opens: the logon screen for logged-out and
        /// error states, the grid menu for in-progress and logged-in states. The updating states
        /// keep the current target. The main notification is re-posted with a fresh time on every
        /// call, including for an unknown state.
        /// </summary>
        public void UpdateLoginState(LoginState state)
        {
            Log.DebugFormat("UpdateLoginState state= {0} loggedin = {1}", state, this.loggedin);

            switch (state)
            {
                case LoginState.LogedOut:
                case LoginState.Delete:
                case LoginState.Error:
                case LoginState.GpsNotActive:
                case LoginState.InternetConnectionFailed:
                case LoginState.NoInternetConnection:
                case LoginState.OldVersion:
                case LoginState.PollingCommunicationError:
                case LoginState.ServerBusy:
                case LoginState.WrongCred:
                case LoginState.WrongDep:
                    if (this.loggedin)
                    {
                        this.loggedin = false;
                        var mainActivity = typeof(LogOnFragmentActivity);
                        var resultIntent = Intent.MakeRestartActivityTask(
                            new ComponentName(Application.Context, mainActivity.Namespace.ToLower() + "." + mainActivity.Name));
                        this.mainNotificationBuilder.SetContentIntent(PendingIntent.GetActivity(Application.Context, 0, resultIntent, 0));
                    }

                    break;
                case LoginState.InProgress:
                case LoginState.LogedIn:
                    if (!this.loggedin)
                    {
                        this.loggedin = true;
                        var mainActivity = typeof(GridMenuActivity);
                        var resultIntent = Intent.MakeRestartActivityTask(
                            new ComponentName(Application.Context, mainActivity.Namespace.ToLower() + "." + mainActivity.Name));
                        this.mainNotificationBuilder.SetContentIntent(PendingIntent.GetActivity(Application.Context, 0, resultIntent, 0));
                    }

                    break;
                case LoginState.LogedInUpdating:
                    break;
                case LoginState.LogedOutUpdating:
                    break;
                default:
                    Log.ErrorFormat("UpdateLoginState unknown state= {0}", state);
                    break;
            }
            this.UpdateMainNotification(true);
        }

        /// <summary>
        /// Stores the autostart choice through PreferenceManager, which writes it only when it
        /// changes.
        /// </summary>
        public void UpdateAutostartState(bool applicationAutostart)
        {
            PreferenceManager.Instance.ApplicationAutostart = applicationAutostart;
        }

        /// <summary>
        /// Schedules ProgressActivity to start in a new, cleared task ten seconds from now through
        /// AlarmManager, then kills this process.
        /// </summary>
        private void RestartApp()
        {
            Log.ErrorFormat("RESTART APP !!! RESTART APP !!! RESTART APP !!! RESTART APP !!! RESTART APP !!!");
            var intent = new Intent(this.ApplicationContext, typeof(ProgressActivity)); // Next Activity

            // Flags
            intent.AddFlags(ActivityFlags.ClearTask);
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.ClearTop);

            // Pending intent to get start
            var mPendingIntentId = 123456; // Id
            // CancelCurrent replaces any earlier pending intent with this request code, so
            // repeated calls leave a single pending launch.
            var mPendingIntent = PendingIntent.GetActivity(
                this, 
                mPendingIntentId, 
                intent, 
                PendingIntentFlags.CancelCurrent);
            // ElapsedRealtime counts from boot and ignores wall-clock changes; the launch is due
            // 10000 ms after this call.
            var mgr = (AlarmManager)this.GetSystemService("alarm");

            // Set aktivity to Start after 10 sec
            mgr.Set(AlarmType.ElapsedRealtime, Android.OS.SystemClock.ElapsedRealtime() + 10000, mPendingIntent);

          // The alarm is registered with the system before the process is killed, so the scheduled
          // launch outlives the kill.
          System.Threading.Thread.Sleep(1000);
            // Kill my process
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        /// <summary>
        /// Order matters here. notificationManager and mainNotificationBuilder must exist before
        /// Information is assigned, because its setter writes to the builder and posts through the
        /// manager. StartForeground then shows the main notification under MainNotificationId. Any
        /// failure is logged, and the service keeps running without foreground status.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();

            Log.Debug("++InTouchService:OnCreate");

            try
            {
                this.notificationManager =
                    (NotificationManager)Application.Context.GetSystemService(NotificationService);

                this.mainNotificationBuilder = new Notification.Builder(this);
                this.mainNotificationBuilder.SetOngoing(true);
                this.mainNotificationBuilder.SetContentTitle(
                    this.Resources.GetString(Resource.String.Manifest_ApplicationLabel));

                // Read drawable then convert it down to a bitmap otherwise newer versions of
                // Android complain about using vector drawables in notifications
                var bitmapDrawable =
                    Application.Context.Resources.GetDrawable(Resource.Drawable.intouch) as BitmapDrawable;
                if (bitmapDrawable != null)
                {
                    this.mainNotificationBuilder.SetLargeIcon(bitmapDrawable.Bitmap);
                }

                // Until login, tapping the main notification restarts the logon activity;
                // UpdateLoginState swaps this intent later.
                var mainActivity = typeof(LogOnFragmentActivity);
                var resultIntent = Intent.MakeRestartActivityTask(
                    new ComponentName(Application.Context, mainActivity.Namespace.ToLower() + "." + mainActivity.Name));

                // SetFlags replaces the flags that MakeRestartActivityTask set, leaving
                // BroughtToFront alone.
                resultIntent.SetFlags(ActivityFlags.BroughtToFront);
                this.mainNotificationBuilder.SetContentIntent(
                    PendingIntent.GetActivity(Application.Context, 0, resultIntent, 0));

                this.Information = this.Resources.GetString(Resource.String.Notification_NotLoged);

                // Sets the time and small icon on the builder without posting; StartForeground
                // posts the result.
                this.UpdateMainNotification(false);

                this.StartForeground(MainNotificationId, this.mainNotificationBuilder.Notification);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            Log.Debug("--InTouchService:OnCreate");
        }

        /// <summary>
        /// Removes the two problem notifications, then the main one through StopForeground(true),
        /// before the base shutdown.
        /// </summary>
        protected override void Halt()
        {
            // Hide notification
            this.notificationManager.Cancel(ConnectionNotificationId);
            this.notificationManager.Cancel(GpsNotificationId);
            this.StopForeground(true);

            base.Halt();
        }

        /// <summary>
        /// The before start.
        /// </summary>
        /// <param name="builder">
        /// The builder.
        /// </param>
        protected override void BeforeStart(ContainerBuilder builder)
        {
            // Register service self to interface IStatusInteraction
            builder.RegisterInstance(this).As<IStatusInteraction>().SingleInstance().ExternallyOwned();

            // Register application to log provider interface
            builder.RegisterInstance(this.Application).As<ILogProvider>().SingleInstance().ExternallyOwned();
        }


        /// <summary>
        /// Supplies only CrossPlatformModule to the container.
        /// </summary>
        protected override IEnumerable<IModule> GetICModules()
        {
            yield return new CrossPlatformModule();
        }

        /// <summary>
        /// Refreshes the timestamp and small icon on the shared builder; notify=false lets OnCreate
        /// prepare the notification and leave the posting to StartForeground. Errors are logged,
        /// not rethrown, so callers such as the Information setter carry on.
        /// </summary>
        private void UpdateMainNotification(bool notify)
        {
            try
            {
                this.mainNotificationBuilder.SetWhen((long)(DateTime.UtcNow - Dt1970).TotalMilliseconds);
                this.mainNotificationBuilder.SetSmallIcon(Resource.Drawable.inTOUCHactionbar);

                if (notify)
                {
                    this.notificationManager.Notify(MainNotificationId, this.mainNotificationBuilder.Notification);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }

}
