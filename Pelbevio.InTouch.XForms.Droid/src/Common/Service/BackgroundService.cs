using Android.App;
using Android.Content;
using Android.OS;
using Autofac;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Forms.Service;

namespace Pelbevio.Mobile.Common.Android.Service
{
    /// <summary>
    /// The app's long-running service: it starts the background tasks (also when it runs without an activity, e.g.
    /// after boot), hands the alarms that the AlarmReceiver forwards to the alarm provider, and lets activities bind.
    /// A subclass builds the container (SoloDependencyProvider.Init) before calling OnCreate here.
    /// </summary>
    public abstract class BackgroundService : global::Android.App.Service
    {
        private const string WakeUpAction = "pelbevio.mobile.forms.WakeUpAction";
        private static readonly Contracts.Logger.ILog log = LogManager.GetLogger(typeof(BackgroundService));
        private M4AAlarmProvider alarmProvider;

        /// <summary>
        /// Taken by the AlarmReceiver for each alarm it forwards; released here once the alarm provider has its own.
        /// </summary>
        public static PowerManager.WakeLock WakeLock { get; set; }

        public override void OnCreate()
        {
            base.OnCreate();
            this.alarmProvider = SoloDependencyProvider.MainScope.Resolve<IAlarmProvider>() as M4AAlarmProvider;
            SoloDependencyProvider.Start().ContinueWith(t => log.Error("Start of the background tasks failed", t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            log.DebugFormat("OnStartCommand action={0} type={1} startId={2}", intent?.Action, intent?.Type, startId);
            if (intent?.Action == WakeUpAction)
            {
                this.alarmProvider?.OnTimer(intent.Type);
                if (WakeLock?.IsHeld == true)
                {
                    WakeLock.Release();
                }
            }

            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent) => new Binder();
    }
}
