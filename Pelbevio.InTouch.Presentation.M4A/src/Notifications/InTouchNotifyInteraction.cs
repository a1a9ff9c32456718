/*
 * Posts the notifications for tours to confirm and new messages, and raises TourConfirmed and
 * MessageConfirmed for the ids that come back. NotifyTours and NotifyNewMessage pack the ids into
 * a Bundle. Notify attaches that Bundle, under ParamKey, to an explicit broadcast to
 * InTouchBroadcastReceiver, sent when the notification is tapped. The constructor registers one
 * ConfirmationReceiver for both local confirmation actions, and it raises one event per id it
 * finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;

using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Notifications
{
   /// <summary>
   /// The service's notifications of the tours to confirm and of the new messages, which the engine hands over after
   /// each synchronisation. A tap on one is the driver's confirmation: its broadcast goes through
   /// InTouchBroadcastReceiver and comes back as a local confirmation, as the message screen's confirmations do.
   /// </summary>
   public class InTouchNotifyInteraction : IM4ANotifyInteraction
   {
      /// <summary>
      /// Fixed ids mean a new notification replaces the one before it. They also serve as
      /// PendingIntent request codes, which keeps the tour and message intents apart.
      /// </summary>
      private const int TourNotificationId = 13;

      private const int MessageNotificationId = 14;

      /// <summary>
      /// The key under which the id Bundle travels in every intent sent here, both outgoing and
      /// incoming.
      /// </summary>
      private const string ParamKey = "Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey";

      private const string TourIdsKey = "TourIds";

      private const string MessageIdsKey = "MessageIds";

      protected readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      private readonly Context context;

      private readonly NotificationManager notificationManager;

      public InTouchNotifyInteraction(Context context)
      {
         this.context = context;
         this.notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

         var receiver = new ConfirmationReceiver(this);
         // One receiver handles both actions. OnReceive tells them apart by the intent's action.
         LocalBroadcastManager.GetInstance(context).RegisterReceiver(receiver, new IntentFilter("LocalTourConfirmationAction"));
         LocalBroadcastManager.GetInstance(context).RegisterReceiver(receiver, new IntentFilter("LocalMessageConfirmationAction"));
      }

      public event EventHandler<TextMessageEventArgs> MessageConfirmed;

      public event EventHandler<TourConfirmationEventArgs> TourConfirmed;

      public void NotifyTours(IList<ITour> tours)
      {
         var param = new Bundle();
         // Tour ids go as an int array, and the notification text joins the tours' descriptions
         // with commas.
         param.PutIntArray(TourIdsKey, tours.Select(t => t.Id).ToArray());
         this.Notify(
            TourNotificationId,
            this.context.GetString(Resource.String.Notification_TourNew),
            string.Join(", ", tours.Select(t => t.Description)),
            "TourNotificationAction",
            param);
      }

      public void ClearTourInfo()
      {
         this.notificationManager.Cancel(TourNotificationId);
      }

      /// <summary>
      /// Called after each synchronisation with the messages that still need a confirmation: none removes the
      /// notification. A message screen in front confirms them at once (its receiver listens to the same action).
      /// </summary>
      public void NotifyNewMessage(IList<IMessage> messages, string[] messageTemplates)
      {
         if (messages == null || messages.Count == 0)
         {
            this.notificationManager.Cancel(MessageNotificationId);
            return;
         }

         var param = new Bundle();
         // Message Guids are joined by commas. For example, two messages give "guidA,guidB", which
         // OnReceive splits back into two Guids.
         param.PutString(MessageIdsKey, string.Join(",", messages.Select(m => m.Guid)));
         this.Notify(
            MessageNotificationId,
            this.context.GetString(Resource.String.Notification_MessageTitle),
            messages.Last().Text,
            "MessageNotificationAction",
            param);

         var shown = new Intent("MessageNotificationAction");
         shown.PutExtra(ParamKey, param);
         // The same Bundle is also broadcast locally, so a receiver listening for this action can
         // act on these ids right away.
         LocalBroadcastManager.GetInstance(this.context).SendBroadcast(shown);
      }

      private void Notify(int id, string title, string text, string action, Bundle param)
      {
         Log.DebugFormat("Notify id = {0} title = {1} text = {2}", id, title, text);
         var confirm = new Intent(this.context, typeof(InTouchBroadcastReceiver));
         confirm.SetAction(action);
         confirm.PutExtra(ParamKey, param);

         var builder = new Notification.Builder(this.context);
         builder.SetContentTitle(title);
         builder.SetContentText(text);
         builder.SetSmallIcon(Resource.Drawable.inTOUCHactionbar);
         // UpdateCurrent replaces the extras of an existing pending intent with the same request
         // code, so a tap carries the latest ids.
         builder.SetContentIntent(PendingIntent.GetBroadcast(this.context, id, confirm, PendingIntentFlags.UpdateCurrent));
         this.notificationManager.Notify(id, builder.Build());
      }

      /// <summary>
      /// The local confirmations: the ids of the tours or messages in the broadcast's parameters.
      /// </summary>
      private class ConfirmationReceiver : BroadcastReceiver
      {
         private readonly InTouchNotifyInteraction parent;

         public ConfirmationReceiver(InTouchNotifyInteraction parent)
         {
            this.parent = parent;
         }

         public override void OnReceive(Context context, Intent intent)
         {
            var param = intent.GetBundleExtra(ParamKey);
            parent.Log.Debug("OnReceive action = " + intent.Action);
            // Without a parameter Bundle no event is raised.
            if (param == null)
            {
               return;
            }

            // Any action other than the tour confirmation is handled as a message confirmation.
            if (intent.Action == "LocalTourConfirmationAction")
            {
               // A missing id array means no tour is confirmed.
               foreach (var id in param.GetIntArray(TourIdsKey) ?? new int[0])
               {
                  parent.TourConfirmed?.Invoke(parent, new TourConfirmationEventArgs(id));
               }
            }
            else
            {
               // RemoveEmptyEntries makes an empty or missing string yield no ids. Each entry must
               // be a valid Guid string, because Guid.Parse throws otherwise.
               foreach (var id in (param.GetString(MessageIdsKey) ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
               {
                  parent.MessageConfirmed?.Invoke(parent, new TextMessageEventArgs(Guid.Parse(id)));
               }
            }
         }
      }
   }
}
