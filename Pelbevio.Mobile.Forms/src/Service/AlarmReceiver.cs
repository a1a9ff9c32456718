using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Log = Android.Util.Log;

namespace Pelbevio.Mobile.Forms.Service
{
    /// <summary>
    /// AlarmReceiver that works when a service is closed implicitly.
    /// </summary>
    [BroadcastReceiver]

    // Magic string defines alarm intent action.
    [IntentFilter(new[] { Constants.WakeUpAction }, DataMimeType = Constants.AlarmMimeBase + "*")]
    public class AlarmReceiver : BroadcastReceiver
    {
        /// <summary>
        /// The logger.
        /// </summary>
        protected readonly Contracts.Logger.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object locker = new object();

        public override void OnReceive(Context context, Intent intent)
        {
            Log.Debug("OnReceive action=" + intent.Action + " type=" + intent.Type);
            // The check is repeated inside the lock so that concurrent broadcasts create only one
            // wake lock.
            if (M4AApplicationRootService.WakeLock == null)
            {
                lock (AlarmReceiver.locker)
                {
                    if (M4AApplicationRootService.WakeLock == null)
                    {
                        // This is deprecated on API 26. You should use WakefulBroadcastReceiver or JobScheduler.
                        Log.Debug("New wake lock");
                        PowerManager powerManager = (PowerManager)context.GetSystemService(Context.PowerService);
                        // A partial wake lock keeps the CPU running while the screen may stay off.
                        M4AApplicationRootService.WakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial, "AlarmReceiver");
                        // With reference counting, every acquire needs a matching release before
                        // the lock is freed.
                        M4AApplicationRootService.WakeLock.SetReferenceCounted(true);
                    }
                }
            }
        }
    }
}
