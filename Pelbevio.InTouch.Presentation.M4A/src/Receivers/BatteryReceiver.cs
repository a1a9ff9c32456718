/*
 * Sends a local "PluggedChanged" broadcast only when the charger-plugged state actually flips. The
 * constructor reads the current battery state as the starting value, and OnReceive compares each
 * update against that stored flag.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.Content;

namespace Pelbevio.InTouch.Presentation.M4A.Receivers
{
   public class BatteryReceiver : BroadcastReceiver
   {
      private bool plugged;

      public BatteryReceiver()
      {
         // Registering a null receiver only returns the sticky battery-changed intent, which gives
         // the current plugged state without subscribing.
         Intent intent = Application.Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
         this.plugged = intent.GetIntExtra("plugged", 0) != 0;
      }

      public override void OnReceive(Context context, Intent intent)
      {
         if (this.plugged != (intent.GetIntExtra("plugged", 0) != 0))
         {
            this.plugged = !this.plugged;
            LocalBroadcastManager.GetInstance(context).SendBroadcast(new Intent("PluggedChanged"));
         }
      }
   }
}
