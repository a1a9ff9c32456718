// Stand-in for Firebase Cloud Messaging on the device (the push service is not rebuilt). The app's
// FirebaseMessagingService is reached as Play services reaches it: by a MESSAGING_EVENT intent, started
// through the host. A test or the start delivers a push with FirebaseMessaging.DeliverMessage and renews the token
// with FirebaseMessaging.RenewToken.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using GmsTask = Android.Gms.Tasks.Task;

namespace Firebase
{
    public sealed class FirebaseOptions : Java.Lang.Object
    {
        private FirebaseOptions(Builder builder)
        {
            ApplicationId = builder.ApplicationId;
            ApiKey = builder.ApiKey;
            DatabaseUrl = builder.DatabaseUrl;
            GcmSenderId = builder.GcmSenderId;
        }

        public string ApplicationId { get; }
        public string ApiKey { get; }
        public string DatabaseUrl { get; }
        public string GcmSenderId { get; }

        public sealed class Builder : Java.Lang.Object
        {
            internal string ApplicationId { get; private set; }
            internal string ApiKey { get; private set; }
            internal string DatabaseUrl { get; private set; }
            internal string GcmSenderId { get; private set; }

            public Builder SetApplicationId(string applicationId) { ApplicationId = applicationId; return this; }
            public Builder SetApiKey(string apiKey) { ApiKey = apiKey; return this; }
            public Builder SetDatabaseUrl(string databaseUrl) { DatabaseUrl = databaseUrl; return this; }
            public Builder SetGcmSenderId(string gcmSenderId) { GcmSenderId = gcmSenderId; return this; }
            public FirebaseOptions Build() => new FirebaseOptions(this);
        }
    }

    public sealed class FirebaseApp : Java.Lang.Object
    {
        public const string DefaultAppName = "[DEFAULT]";
        private static readonly List<FirebaseApp> Apps = new List<FirebaseApp>();

        private FirebaseApp(string name, FirebaseOptions options)
        {
            Name = name;
            Options = options;
        }

        public string Name { get; }
        public FirebaseOptions Options { get; }

        public static FirebaseApp Instance
        {
            get
            {
                lock (Apps)
                    return Apps.FirstOrDefault(a => a.Name == DefaultAppName) ?? throw new Java.Lang.IllegalStateException("Default FirebaseApp is not initialized in this process " + AndroidHost.PackageName);
            }
        }

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options)
        {
            lock (Apps)
            {
                if (Apps.Any(a => a.Name == DefaultAppName))
                    throw new Java.Lang.IllegalStateException("FirebaseApp name " + DefaultAppName + " already exists!");
                var app = new FirebaseApp(DefaultAppName, options);
                Apps.Add(app);
                return app;
            }
        }

        public static IList<FirebaseApp> GetApps(Context context)
        {
            lock (Apps)
                return Apps.ToList();
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(Bundle bundle)
        {
            From = bundle.GetString("from");
            MessageId = bundle.GetString("google.message_id");
            SentTime = bundle.GetLong("google.sent_time", 0);
            // Only from and the google. and gcm. keys are left out here; Firebase also leaves
            // message_type and collapse_key out of the data.
            Data = bundle.KeySet().Where(k => k != "from" && !k.StartsWith("google.", StringComparison.Ordinal) && !k.StartsWith("gcm.", StringComparison.Ordinal))
                .ToDictionary(k => k, k => bundle.GetString(k));
        }

        public string From { get; }
        public string MessageId { get; }
        public long SentTime { get; }
        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Handles the MESSAGING_EVENT intents for the app, then stops, as Firebase's service does.</summary>
    public class FirebaseMessagingService : Service
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        internal const string NewTokenExtra = "token";

        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent.HasExtra(NewTokenExtra))
                OnNewToken(intent.GetStringExtra(NewTokenExtra));
            else
                OnMessageReceived(new RemoteMessage(intent.Extras ?? new Bundle()));
            StopSelf();
            return StartCommandResult.NotSticky;
        }
    }

    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        private static readonly FirebaseMessaging Messaging = new FirebaseMessaging();
        private string token;

        public static FirebaseMessaging Instance
        {
            get
            {
                _ = FirebaseApp.Instance;
                return Messaging;
            }
        }

        /// <summary>The registration token; a new one is also handed to the app's messaging service.</summary>
        public GmsTask GetToken()
        {
            bool created = false;
            lock (this)
            {
                if (token == null)
                {
                    token = "fcm-" + Guid.NewGuid().ToString("N");
                    created = true;
                }
            }

            if (created)
                Application.Context.StartService(new Intent(FirebaseMessagingService.MessagingEvent).PutExtra(FirebaseMessagingService.NewTokenExtra, token));
            // The task is already complete here; Firebase completes it once the token comes back
            // from its servers.
            return new GmsTask(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(token));
        }

        /// <summary>Firebase renews the registration token: the new one is handed to the app's messaging service.</summary>
        public static void RenewToken()
        {
            string token;
            lock (Messaging)
                token = Messaging.token = "fcm-" + Guid.NewGuid().ToString("N");
            Application.Context.StartService(new Intent(FirebaseMessagingService.MessagingEvent).PutExtra(FirebaseMessagingService.NewTokenExtra, token));
        }

        public GmsTask DeleteToken()
        {
            lock (this)
                token = null;
            return new GmsTask(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
        }

        /// <summary>A push arriving for the app: its data goes to the app's FirebaseMessagingService.</summary>
        public static void DeliverMessage(IDictionary<string, string> data, string from = null)
        {
            var intent = new Intent(FirebaseMessagingService.MessagingEvent)
                .PutExtra("from", from ?? FirebaseApp.Instance.Options?.GcmSenderId)
                .PutExtra("google.message_id", "0:" + Guid.NewGuid().ToString("N"))
                .PutExtra("google.sent_time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            foreach (var pair in data)
                intent.PutExtra(pair.Key, pair.Value);
            Application.Context.StartService(intent);
        }
    }
}

namespace Firebase.Installations
{
    public sealed class FirebaseInstallations : Java.Lang.Object
    {
        /// <summary>
        /// This gives a new object on each get and does not check for the default FirebaseApp; the
        /// library returns that app's one instance and throws IllegalStateException without it.
        /// </summary>
        public static FirebaseInstallations Instance => new FirebaseInstallations();

        /// <summary>
        /// This completes at once and does nothing; the library deletes the installation and its
        /// tokens on Firebase's servers.
        /// </summary>
        public GmsTask Delete() => new GmsTask(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
    }
}
