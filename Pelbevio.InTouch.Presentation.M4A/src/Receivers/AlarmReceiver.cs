/*
 * Keeps the CPU awake while forwarding alarm wake-up broadcasts to InTouchService. A partial wake
 * lock is created on first use and stored on M4AApplicationRootService so other code shares it.
 * Each broadcast acquires that lock and then starts the service with the same action and MIME
 * type. The lock is reference counted, so every acquire made here must be matched by one release
 * before the device can sleep again.
 */
using System.Reflection;

using Android.App;
using Android.Content;
using Android.OS;

using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Forms.Service;

namespace Pelbevio.InTouch.Presentation.M4A.Receivers
{
   [BroadcastReceiver(Exported = false)]
   [IntentFilter(new string[] { "pelbevio.mobile.forms.WakeUpAction" }, DataMimeType = "vnd.de.pelbevio.mobile.timers/*")]
   public class AlarmReceiver : BroadcastReceiver
   {
      protected readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      private static readonly object locker = new object();

      public override void OnReceive(Context context, Intent intent)
      {
         Log.Debug("OnReceive action=" + intent.Action + " type=" + intent.Type);

         if (Pelbevio.Mobile.Forms.Service.M4AApplicationRootService.WakeLock == null)
         {
            // The second null check inside the lock stops two broadcasts that arrive together from
            // each creating a wake lock, where one would overwrite the other.
            lock (locker)
            {
               if (Pelbevio.Mobile.Forms.Service.M4AApplicationRootService.WakeLock == null)
               {
                  Log.Debug("New wake lock");
                  PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
                  Pelbevio.Mobile.Forms.Service.M4AApplicationRootService.WakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "AlarmReceiver");
                  // With reference counting on, each Acquire adds one count, and the lock holds
                  // until an equal number of releases.
                  Pelbevio.Mobile.Forms.Service.M4AApplicationRootService.WakeLock.SetReferenceCounted(true);
               }
            }
         }

         Pelbevio.Mobile.Forms.Service.M4AApplicationRootService.WakeLock.Acquire();

         var serviceIntent = new Intent(intent.Action, null, context, typeof(InTouchService));
         // The intent filter matches on the data MIME type, so the type is copied to let the
         // service tell which timer fired.
         serviceIntent.SetType(intent.Type); // forward data
         context.StartService(serviceIntent);
      }
   }
}
