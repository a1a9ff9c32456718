/*
 * Gets a registration token from Firebase Messaging and delivers the server's push messages to the
 * app. The constructor registers the instance with PushNotificationService, which feeds OnNewToken
 * into Token and incoming data into OnMessageReceived. SetSession fetches a token in the
 * background only while none is held. ClearToken drops and deletes it. Every token change, from
 * any of these paths, goes through the Token setter, so TokenChanged fires once per actual change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Android.Gms.Extensions;

using Firebase;
using Firebase.Messaging;

using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.M4A.Notifications
{
   /// <summary>
   /// The push messages of the server over Firebase Cloud Messaging, with the push settings of the session: the
   /// registration token (a new one raises TokenChanged, and the synchronisation sends it) and the messages, which
   /// PushNotificationService hands over.
   /// </summary>
   public class PushNotificationManager : IPushNotificationManager
   {
      protected static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      private string token;

      public PushNotificationManager()
      {
         // The service reads this static property, so the most recently constructed manager
         // receives all of Firebase's callbacks.
         PushNotificationService.PushNotificationManager = this;
      }

      public event EventHandler TokenChanged;

      public event EventHandler<IPushMessage> MessageReceived;

      public string Token
      {
         get
         {
            return this.token;
         }

         set
         {
            // Setting the same value twice raises TokenChanged only once; null to null raises
            // nothing.
            if (this.token != value)
            {
               Log.Debug("Token changed");
               this.token = value;
               // When set from SetSession, this runs on a thread-pool thread, so handlers must not
               // assume the UI thread.
               this.TokenChanged?.Invoke(this, EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Called with each session the app gets; a token is asked for only while there is none.
      /// </summary>
      public void SetSession(string sessionId, string applicationId, string apiKey, string databaseUrl, string senderId)
      {
         if (this.token != null)
         {
            return;
         }

         Task.Run(async () =>
         {
            try
            {
               // Firebase is initialized at most once per process; later calls keep the existing
               // app, and their options are not applied.
               if (!FirebaseApp.GetApps(Android.App.Application.Context).Any())
               {
                  var options = new FirebaseOptions.Builder()
                     .SetApplicationId(applicationId)
                     .SetApiKey(apiKey)
                     .SetDatabaseUrl(databaseUrl)
                     .SetGcmSenderId(senderId)
                     .Build();
                  FirebaseApp.InitializeApp(Android.App.Application.Context, options);
               }

               // A failed or null result leaves the token null, so the next SetSession call tries
               // again.
               this.Token = (await FirebaseMessaging.Instance.GetToken())?.ToString();
            }
            catch (Exception ex)
            {
               Log.Error(ex);
            }
         });
      }

      public void ClearToken()
      {
         if (this.token == null)
         {
            return;
         }

         try
         {
            // The token is cleared before the delete call, so TokenChanged fires even if
            // DeleteToken throws.
            this.Token = null;
            FirebaseMessaging.Instance.DeleteToken();
         }
         catch (Exception ex)
         {
            Log.Error(ex);
         }
      }

      internal void OnMessageReceived(IDictionary<string, string> data)
      {
         this.MessageReceived?.Invoke(this, PushMessage.FromDictionary(data));
      }

      /// <summary>
      /// A push message: the data payload's keys are the member names.
      /// </summary>
      private sealed class PushMessage : IPushMessage
      {
         public PushMessageType Type { get; private set; }

         public int ModificationCounter { get; private set; }

         public string SessionId { get; private set; }

         public long SentTime { get; private set; }

         public static PushMessage FromDictionary(IDictionary<string, string> data)
         {
            // Keys match ignoring case; a missing key yields null through the default pair.
            string Get(string key) => data.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
            // Missing or unparsable values keep their defaults, e.g. ModificationCounter "abc"
            // gives 0 and an unknown Type gives the enum's zero value.
            Enum.TryParse(Get(nameof(Type)), true, out PushMessageType type);
            int.TryParse(Get(nameof(ModificationCounter)), out var modificationCounter);
            long.TryParse(Get(nameof(SentTime)), out var sentTime);
            return new PushMessage { Type = type, ModificationCounter = modificationCounter, SessionId = Get(nameof(SessionId)), SentTime = sentTime };
         }
      }
   }
}
