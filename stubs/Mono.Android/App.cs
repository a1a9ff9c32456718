// Stand-in for Android.App: the application, activities, services, the manifest attributes, notifications,
// pending intents, alarms and dialogs. Components are created and driven by ActivityManager (Host.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Each internal Perform method runs the matching callback, then sets Lifecycle and calls
    /// AfterDispatch, so the state changes only once the callback returns without throwing. Posted
    /// notifications and created channels live in the shared NotificationManager.Store. Alarms
    /// queue their pending intents on the main looper and drop them when cancelled, or after one
    /// firing unless they repeat. Dialogs only enter or leave AndroidHost.ShownDialogs, through
    /// AndroidHost.Invoke.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public ForegroundService ForegroundServiceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
        public int Priority { get; set; }
    }

    public partial class Application : ContextWrapper
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The running application (the host sets it before any component starts).</summary>
        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public partial class Activity : ContextWrapper
    {
        internal enum State { Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal State Lifecycle;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => Lifecycle == State.Destroyed;
        public View CurrentFocus => Window.DecorView.FindFocus();
        public string Title { get; set; }

        public virtual void OnBackPressed() { if (fragmentManager?.PopBackStackImmediate() != true) Finish(); }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void Finish() => ActivityManager.Finish(this);

        public void SetResult(Result resultCode, Intent data = null)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(this, intent, requestCode);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;

        internal void Dispatch(State state, Action call)
        {
            call();
            Lifecycle = state;
            AfterDispatch(state);
        }

        internal void PerformCreate() => Dispatch(State.Created, () => OnCreate(null));
        internal void PerformStart(bool restart) => Dispatch(State.Started, () => { if (restart) OnRestart(); OnStart(); if (!restart) OnPostCreate(null); });
        internal void PerformResume() => Dispatch(State.Resumed, OnResume);
        internal void PerformPause() => Dispatch(State.Paused, OnPause);
        internal void PerformStop() => Dispatch(State.Stopped, OnStop);
        internal void PerformDestroy() => Dispatch(State.Destroyed, OnDestroy);
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformResult(int requestCode, Result resultCode, Intent data)
        {
            if (!DeliverToFragment(requestCode, resultCode, data))
                OnActivityResult(requestCode, resultCode, data);
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    [Flags]
    public enum StopForegroundFlags
    {
        Remove = 1,
        Detach = 2,
    }

    public abstract partial class Service : ContextWrapper
    {
        internal int? ForegroundId;

        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }

        public void StopSelf() => ActivityManager.StopService(this);

        /// <summary>Shows the ongoing notification, as a foreground service does.</summary>
        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            NotificationManager.Store.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification) => StopForeground(removeNotification ? StopForegroundFlags.Remove : StopForegroundFlags.Detach);

        public void StopForeground(StopForegroundFlags flags)
        {
            if (ForegroundId is int id && flags.HasFlag(StopForegroundFlags.Remove))
                NotificationManager.Store.Cancel(id);
            ForegroundId = null;
        }
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1,
    }

    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public string BigText { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent DeleteIntent { get; set; }
        public PendingIntent FullScreenIntent { get; set; }
        public Bundle Extras { get; set; }
        public bool Ongoing { get; set; }
        public bool AutoCancel { get; set; }
        public long When { get; set; }
        public int SmallIcon { get; set; }
        public int LedARGB { get; set; }

        public override string ToString() => $"Notification(channel={ChannelId} title={ContentTitle} text={ContentText})";
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool LightsEnabled { get; private set; }
        public bool VibrationEnabled { get; private set; }
        public bool BadgeShown { get; private set; } = true;
        public bool BypassDnd { get; private set; }
        public long[] VibrationPattern { get; private set; }
        public Android.Net.Uri Sound { get; private set; }

        public void EnableLights(bool lights) => LightsEnabled = lights;
        public void EnableVibration(bool vibration) => VibrationEnabled = vibration;
        public void SetShowBadge(bool showBadge) => BadgeShown = showBadge;
        public void SetBypassDnd(bool bypassDnd) => BypassDnd = bypassDnd;
        public void SetVibrationPattern(long[] pattern) => VibrationPattern = pattern;
        /// <summary>
        /// The audio attributes are not kept here, while Android stores them with the channel's
        /// sound.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
        public bool ShouldShowLights() => LightsEnabled;
    }

    /// <summary>The status bar's notifications: what is posted stays until cancelled (AndroidHost.Notifications).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Store = new NotificationManager();

        private readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        internal IReadOnlyDictionary<int, Notification> Posted
        {
            get
            {
                lock (posted)
                    return new Dictionary<int, Notification>(posted);
            }
        }

        internal void Clear()
        {
            lock (posted)
            {
                posted.Clear();
                channels.Clear();
            }
        }

        /// <summary>
        /// Any notification is stored, even one whose channel was never created, while Android 8
        /// and later do not post such a notification.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (posted)
                posted[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (posted)
                posted.Remove(id);
        }

        public void CancelAll()
        {
            lock (posted)
                posted.Clear();
        }

        /// <summary>
        /// A channel whose id already exists is ignored here, while Android updates the existing
        /// channel's name and description from it.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (posted)
                channels.TryAdd(channel.Id, channel);
        }

        public void CreateNotificationChannels(IList<NotificationChannel> list)
        {
            foreach (var channel in list)
                CreateNotificationChannel(channel);
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (posted)
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432,
    }

    /// <summary>An intent to be sent later, by a notification tap or an alarm, as an activity start, broadcast or service start.</summary>
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        private enum Kind { Activity, Broadcast, Service }

        private readonly Kind kind;
        private readonly int requestCode;

        private PendingIntent(Kind kind, int requestCode, Intent intent)
        {
            this.kind = kind;
            this.requestCode = requestCode;
            Intent = new Intent(intent);
        }

        public Intent Intent { get; }

        /// <summary>
        /// The flags are ignored, and each call makes a new object. So NoCreate never gives null
        /// and UpdateCurrent changes no earlier pending intent, unlike Android, which hands back
        /// the existing one. Two results still count as equal here when kind, request code and
        /// filter match.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, requestCode, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, requestCode, intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Service, requestCode, intent);

        public void Send()
        {
            var context = Application.Context;
            switch (kind)
            {
                case Kind.Activity:
                    context.StartActivity(new Intent(Intent).AddFlags(ActivityFlags.NewTask));
                    break;
                case Kind.Broadcast:
                    context.SendBroadcast(new Intent(Intent));
                    break;
                default:
                    context.StartService(new Intent(Intent));
                    break;
            }
        }

        public override bool Equals(object obj) => obj is PendingIntent p && p.kind == kind && p.requestCode == requestCode && p.Intent.FilterEquals(Intent);
        public override int GetHashCode() => HashCode.Combine(kind, requestCode, Intent.Action, Intent.Type);
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>Alarms send their pending intent at their time on the main loop; one alarm per equal pending intent.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();

        private readonly List<PendingIntent> alarms = new List<PendingIntent>();

        /// <summary>
        /// All six setters schedule in the same way, at the exact given time. Android may deliver
        /// the inexact and repeating ones later to batch them.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, 0, operation);
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, 0, operation);
        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, 0, operation);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, 0, operation);
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, intervalMillis, operation);
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Schedule(type, triggerAtMillis, intervalMillis, operation);

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
            {
                foreach (var alarm in alarms.Where(a => a.Equals(operation)).ToList())
                {
                    Looper.MainLooper.Remove(alarm);
                    alarms.Remove(alarm);
                }
            }
        }

        internal void Clear()
        {
            lock (alarms)
                alarms.Clear();
        }

        private void Schedule(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Cancel(operation);
            long now = type >= AlarmType.ElapsedRealtimeWakeup ? SystemClock.ElapsedRealtime() : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            lock (alarms)
                alarms.Add(operation);
            Fire(operation, triggerAtMillis - now, intervalMillis);
        }

        private void Fire(PendingIntent operation, long delay, long intervalMillis) =>
            Looper.MainLooper.Enqueue(
                () =>
                {
                    lock (alarms)
                    {
                        if (!alarms.Contains(operation))
                            return;
                        if (intervalMillis <= 0)
                            alarms.Remove(operation);
                    }

                    if (intervalMillis > 0)
                        Fire(operation, intervalMillis, intervalMillis);
                    operation.Send();
                },
                delay,
                operation);
    }

    /// <summary>A dialog; shown ones are listed in AndroidHost.Dialogs, where a test or person clicks a button.</summary>
    public partial class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons;

        internal AlertDialog(Builder builder)
        {
            Title = builder.Title;
            Message = builder.Message;
            Cancelable = builder.Cancelable;
            buttons = builder.Buttons;
        }

        public string Title { get; }
        public string Message { get; }
        public bool Cancelable { get; }
        public bool IsShowing => AndroidHost.ShownDialogs.Contains(this);
        public IEnumerable<string> ButtonTexts => buttons.Values.Select(b => b.Text);

        public override void Show() => AndroidHost.Invoke(() => AndroidHost.ShownDialogs.Add(this));

        public override void Dismiss() => AndroidHost.Invoke(() => AndroidHost.ShownDialogs.Remove(this));

        /// <summary>Clicks a button as a user would: its handler runs on the main thread and the dialog closes.</summary>
        public void Click(DialogButtonType which) => AndroidHost.Invoke(() =>
        {
            Dismiss();
            if (buttons.TryGetValue(which, out var button))
                button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
        });

        public partial class Builder : Java.Lang.Object
        {
            internal readonly Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)> Buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { }

            internal string Title { get; private set; }
            internal string Message { get; private set; }
            internal bool Cancelable { get; private set; } = true;

            public Builder SetTitle(string title) { Title = title; return this; }
            public Builder SetMessage(string message) { Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { Buttons[DialogButtonType.Positive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { Buttons[DialogButtonType.Negative] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { Buttons[DialogButtonType.Neutral] = (text, handler); return this; }
            public AlertDialog Create() { var dialog = new AlertDialog(this); ApplyItems(dialog); return dialog; }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
