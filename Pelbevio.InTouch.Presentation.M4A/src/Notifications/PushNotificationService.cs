using System;
using System.Reflection;

using Android.App;

using Firebase.Messaging;

using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.M4A.Notifications
{
   /// <summary>
   /// Firebase's messaging events for the app: a new registration token and the server's push messages go to the
   /// push notification manager of the app's service.
   /// </summary>
   [Service(Exported = false)]
   [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
   public class PushNotificationService : FirebaseMessagingService
   {
      protected readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      internal static PushNotificationManager PushNotificationManager { get; set; }

      public override void OnNewToken(string token)
      {
         Log.Debug("OnNewToken");
         if (PushNotificationManager != null)
         {
            PushNotificationManager.Token = token;
         }
      }

      public override void OnMessageReceived(RemoteMessage message)
      {
         Log.Debug("OnMessageReceived from " + message.From);
         PushNotificationManager?.OnMessageReceived(message.Data);
      }
   }
}
