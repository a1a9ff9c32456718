/*
 * Converts two notification broadcast actions into local broadcasts that only reach listeners
 * inside the app. OnReceive maps the incoming action to a local action name and copies any
 * parameter bundle from the incoming intent. It then records the original action under
 * "NestedAction" and sends the new intent through LocalBroadcastManager. Unknown actions are
 * logged and dropped.
 */
using System.Reflection;

using Android.App;
using Android.Content;
using Android.OS;

using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

using Android.Support.V4.Content;

namespace Pelbevio.InTouch.Presentation.M4A.Notifications
{
   [BroadcastReceiver]
   public class InTouchBroadcastReceiver : BroadcastReceiver
   {
      protected readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      public override void OnReceive(Context context, Intent intent)
      {
         Log.Debug("OnReceive context=" + context + " action=" + intent.Action);

         // A null action would otherwise fall to the default branch and be logged as an unknown
         // action, so it is dropped here without an error entry.
         if (intent.Action == null)
         {
            return;
         }

         string localAction;
         switch (intent.Action)
         {
            case "TourNotificationAction":
               localAction = "LocalTourConfirmationAction";
               break;

            case "MessageNotificationAction":
               localAction = "LocalMessageConfirmationAction";
               break;

            default:
               Log.Error("Unknown action " + intent.Action);
               return;
         }

         Intent notificationIntent = new Intent(localAction);

         var extras = intent.GetBundleExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey");
         // Copying the bundle means adding "NestedAction" leaves the incoming intent's extras
         // untouched, and a missing bundle still yields a valid parameter set.
         Bundle param = extras != null ? new Bundle(extras) : new Bundle();

         param.PutString("NestedAction", intent.Action);
         notificationIntent.PutExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey", param);

         LocalBroadcastManager.GetInstance(context).SendBroadcast(notificationIntent);
      }
   }
}
