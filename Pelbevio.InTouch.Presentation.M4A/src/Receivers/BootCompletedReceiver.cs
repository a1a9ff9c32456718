/*
 * Starts InTouchService after the device boots, but only when the autostart preference is enabled;
 * otherwise it only logs. The boot action is passed on as the service intent's action, so the
 * service can tell it was started by a boot.
 */
using System.Reflection;

using Android.App;
using Android.Content;

using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.M4A.Receivers
{
   [BroadcastReceiver(Exported = false)]
   [IntentFilter(new string[] { "android.intent.action.BOOT_COMPLETED" })]
   public class BootCompletedReceiver : BroadcastReceiver
   {
      protected readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      public override void OnReceive(Context context, Intent intent)
      {
         Log.Debug("Boot completed broadcast received.");

         // The preference is read at each boot, so a changed setting applies from the next
         // restart.
         if (PreferenceManager.Instance.ApplicationAutostart)
         {
            Log.Debug("Autostart is enabled.");

            Intent i = new Intent(intent.Action, null, Application.Context, typeof(InTouchService));
            i.SetFlags(ActivityFlags.NewTask); // flag needed when called from receiver
            Application.Context.StartService(i);
         }
         else
         {
            Log.Debug("Autostart is disabled");
         }
      }
   }
}
