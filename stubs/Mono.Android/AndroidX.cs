// Stand-in for the AndroidX parts the app calls (AppCompat activity, notification compat, ContextCompat,
// FileProvider, JobIntentService); they work on the host's Android stand-in.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// NotificationCompat.Builder fills a Notification that Build copies field by field, applying
    /// the style last, and NotificationManagerCompat posts it through the application's
    /// NotificationManager. JobIntentService chains each enqueued item on a background task and
    /// posts failures and the final StopSelf to the main looper.
    /// </summary>
    public class ActionBar : Java.Lang.Object
    {
        public bool IsShowing { get; private set; } = true;
        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int DefaultAll = -1;
        public const int VisibilityPublic = 1;
        public const int VisibilityPrivate = 0;

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public sealed class BigTextStyle : Style
        {
            private string text;

            public BigTextStyle BigText(string cs)
            {
                text = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.BigText = text;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();
            private Style style;

            public Builder(Context context) { }

            public Builder(Context context, string channelId) => notification.ChannelId = channelId;

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetDeleteIntent(PendingIntent intent) { notification.DeleteIntent = intent; return this; }
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) { notification.FullScreenIntent = intent; return this; }
            public Builder SetExtras(Bundle extras) { notification.Extras = extras; return this; }
            public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }
            public Builder SetWhen(long when) { notification.When = when; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            /// <summary>
            /// These six setters ignore their argument and leave the notification unchanged, while
            /// the AndroidX builder records each of them.
            /// </summary>
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetLocalOnly(bool localOnly) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetStyle(Style style) { this.style = style; return this; }

            public Notification Build()
            {
                var built = new Notification
                {
                    ChannelId = notification.ChannelId, ContentTitle = notification.ContentTitle, ContentText = notification.ContentText,
                    ContentIntent = notification.ContentIntent, DeleteIntent = notification.DeleteIntent, FullScreenIntent = notification.FullScreenIntent,
                    Extras = notification.Extras, Ongoing = notification.Ongoing, AutoCancel = notification.AutoCancel, When = notification.When,
                    SmallIcon = notification.SmallIcon,
                };
                style?.Apply(built);
                return built;
            }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        private static NotificationManager Manager => (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

        public void Notify(int id, Notification notification) => Manager.Notify(id, notification);

        public void Cancel(int id) => Manager.Cancel(id);
    }

    /// <summary>Runs enqueued work one item at a time on a background thread, then stops itself.</summary>
    public abstract class JobIntentService : Service
    {
        private Task queue = Task.CompletedTask;
        private int pending;

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => ActivityManager.EnqueueWork(cls.Type, work);

        protected abstract void OnHandleWork(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        internal void Enqueue(Intent work)
        {
            pending++;
            queue = queue.ContinueWith(_ =>
            {
                try
                {
                    OnHandleWork(work);
                }
                catch (Exception e)
                {
                    new Handler(Looper.MainLooper).Post(() => AndroidHost.Uncaught(e));
                }

                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (--pending == 0)
                        StopSelf();
                });
            }, TaskScheduler.Default);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public const int ReceiverExported = 2;
        public const int ReceiverNotExported = 4;

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);

        /// <summary>
        /// The flags are dropped here, while ContextCompat passes the exported or not-exported
        /// choice on to the registration.
        /// </summary>
        public static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, int flags) => context.RegisterReceiver(receiver, filter);
    }

    /// <summary>
    /// GetUriForFile builds the URI from the file's name alone and checks no configured paths,
    /// whereas AndroidX throws for a file outside them.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content URI under the provider's authority that names the file.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/files/" + Uri.EscapeDataString(file.Name));
    }
}
