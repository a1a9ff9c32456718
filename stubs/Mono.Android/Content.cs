// Stand-in for Android.Content (+ .PM, .Res): contexts, intents and their filters, receivers, the package
// manager. A context's calls go to the host (AndroidHost), which runs them on the main thread as Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string WindowService = "window";

        public virtual Context ApplicationContext => Application.Context;
        public virtual string PackageName => AndroidHost.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        /// <summary>
        /// Every context here returns Resources.System, so that object also serves the app's own
        /// ids. On Android, Resources.System holds only system resources and throws
        /// NotFoundException for the app's ids.
        /// </summary>
        public virtual Resources Resources => Resources.System;
        /// <summary>
        /// All contexts share one theme in this stub. On Android, each activity has a theme of its
        /// own.
        /// </summary>
        public virtual Resources.Theme Theme => Resources.System.AppTheme;

        /// <summary>The app's private files and cache, under AndroidHost.DataDirectory.</summary>
        public virtual Java.IO.File FilesDir => AndroidHost.AppDirectory("files");
        public virtual Java.IO.File CacheDir => AndroidHost.AppDirectory("cache");

        public virtual Java.Lang.Object GetSystemService(string name) => AndroidHost.GetSystemService(name);

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => ActivityManager.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => ActivityManager.StartService(service);

        /// <summary>
        /// This does the same as StartService. On Android, the started service must also call
        /// StartForeground within a few seconds or the system raises an error; this stub sets no
        /// such limit.
        /// </summary>
        public virtual ComponentName StartForegroundService(Intent service) => ActivityManager.StartService(service);

        public virtual bool StopService(Intent service) => ActivityManager.StopService(service);

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => ActivityManager.BindService(service, conn, flags);

        public virtual void UnbindService(IServiceConnection conn) => ActivityManager.UnbindService(conn);

        public virtual void SendBroadcast(Intent intent) => ActivityManager.SendBroadcast(intent);

        public virtual void SendStickyBroadcast(Intent intent) => ActivityManager.SendStickyBroadcast(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => ActivityManager.RegisterReceiver(this, receiver, filter);

        /// <summary>
        /// The flags are ignored here. On Android, they decide among other things whether
        /// broadcasts from other apps reach the receiver.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => ActivityManager.RegisterReceiver(this, receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityManager.UnregisterReceiver(receiver);
    }

    /// <summary>
    /// This class has no constructor taking a base context, and it delegates nothing. Android's
    /// ContextWrapper forwards its calls to a base context given when it is created.
    /// </summary>
    public class ContextWrapper : Context
    {
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public ComponentName(Context context, string className) : this(context.PackageName, className) { }

        public ComponentName(Context context, Java.Lang.Class cls) : this(context.PackageName, cls.Name) { }

        public string PackageName { get; }
        public string ClassName { get; }

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
        public override string ToString() => $"ComponentInfo{{{PackageName}/{ClassName}}}";
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
        DebugUnbind = 2,
        NotForeground = 4,
        AboveClient = 8,
        AllowOomManagement = 16,
        WaivePriority = 32,
        Important = 64,
        AdjustWithActivity = 128,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        FromBackground = 4,
        ExcludeStoppedPackages = 16,
        IncludeStoppedPackages = 32,
        NoHistory = 1073741824,
        SingleTop = 536870912,
        NewTask = 268435456,
        MultipleTask = 134217728,
        ClearTop = 67108864,
        ForwardResult = 33554432,
        PreviousIsTop = 16777216,
        ExcludeFromRecents = 8388608,
        BroughtToFront = 4194304,
        ResetTaskIfNeeded = 2097152,
        LaunchedFromHistory = 1048576,
        ClearWhenTaskReset = 524288,
        NoUserAction = 262144,
        ReorderToFront = 131072,
        NoAnimation = 65536,
        ClearTask = 32768,
        TaskOnHome = 16384,
        NewDocument = 524288,
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly HashSet<string> categories = new HashSet<string>();
        private Bundle extras;

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public Intent(Context packageContext, Type type) => Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Component = o.Component;
            Package = o.Package;
            categories.UnionWith(o.categories);
            extras = o.extras == null ? null : new Bundle(o.extras);
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; private set; }
        public string Package { get; private set; }
        public ICollection<string> Categories => categories.Count == 0 ? null : categories.ToList();
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public static Intent MakeRestartActivityTask(ComponentName mainActivity)
        {
            var intent = new Intent(ActionMain).AddCategory(CategoryLauncher).SetComponent(mainActivity);
            return intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
        }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetClass(Context packageContext, Type type) => SetComponent(new ComponentName(packageContext, Java.Lang.Class.FromType(type)));

        private Bundle Put(Action<Bundle> put)
        {
            put(extras ??= new Bundle());
            return extras;
        }

        public Intent PutExtra(string name, string value) { Put(b => b.PutString(name, value)); return this; }
        public Intent PutExtra(string name, int value) { Put(b => b.PutInt(name, value)); return this; }
        public Intent PutExtra(string name, long value) { Put(b => b.PutLong(name, value)); return this; }
        public Intent PutExtra(string name, bool value) { Put(b => b.PutBoolean(name, value)); return this; }
        public Intent PutExtra(string name, IParcelable value) { Put(b => b.PutParcelable(name, value)); return this; }
        public Intent PutExtras(Bundle bundle) { Put(b => b.PutAll(bundle)); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras?.GetInt(name, defaultValue) ?? defaultValue;
        public long GetLongExtra(string name, long defaultValue) => extras?.GetLong(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.GetBoolean(name, defaultValue) ?? defaultValue;
        public bool HasExtra(string name) => extras?.ContainsKey(name) ?? false;

        public ComponentName ResolveActivity(PackageManager pm) => pm.ResolveActivity(this, 0)?.ActivityInfo is ActivityInfo a ? new ComponentName(a.PackageName, a.Name) : null;

        /// <summary>Same action, data, type, package, component and categories (extras do not count).</summary>
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Equals(Data, other.Data) && Type == other.Type && Package == other.Package
            && Equals(Component, other.Component) && categories.SetEquals(other.categories);

        public override string ToString() =>
            "Intent { " + string.Join(" ", new[] { Action == null ? null : "act=" + Action, categories.Count == 0 ? null : "cat=[" + string.Join(",", categories) + "]", Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type, Component == null ? null : "cmp=" + Component.ClassName, extras == null ? null : "(has extras)" }.Where(s => s != null)) + " }";
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        private readonly List<string> categories = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly List<string> schemes = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) => AddAction(action);

        public IntentFilter(string action, string dataType) : this(action) => AddDataType(dataType);

        internal IntentFilter(IntentFilterAttribute a)
        {
            actions.AddRange(a.Actions ?? new string[0]);
            categories.AddRange(a.Categories ?? new string[0]);
            if (a.DataMimeType != null)
                types.Add(a.DataMimeType);
            if (a.DataScheme != null)
                schemes.Add(a.DataScheme);
            Host = a.DataHost;
            PathPrefix = a.DataPathPrefix;
        }

        internal string Host { get; }
        internal string PathPrefix { get; }

        public void AddAction(string action) => actions.Add(action);
        public void AddCategory(string category) => categories.Add(category);
        public void AddDataType(string type) => types.Add(type);
        public void AddDataScheme(string scheme) => schemes.Add(scheme);

        /// <summary>Android's matching of action, categories and data; activities also need CATEGORY_DEFAULT.</summary>
        internal bool Matches(Intent intent, bool forActivity)
        {
            if (intent.Action == null ? actions.Count == 0 : !actions.Contains(intent.Action))
                return false;
            var needed = (intent.Categories ?? new string[0]).Concat(forActivity ? new[] { Intent.CategoryDefault } : new string[0]);
            if (needed.Any(c => !categories.Contains(c)))
                return false;
            if (intent.Type == null ? types.Count > 0 : !types.Any(t => MimeMatches(t, intent.Type)))
                return false;
            var data = intent.Data;
            if (data == null || schemes.Count == 0)
                return data == null ? schemes.Count == 0 : types.Count > 0 && (data.Scheme == "content" || data.Scheme == "file");
            return schemes.Contains(data.Scheme)
                && (Host == null || string.Equals(Host, data.Host, StringComparison.OrdinalIgnoreCase))
                && (PathPrefix == null || (data.Path ?? string.Empty).StartsWith(PathPrefix, StringComparison.Ordinal));
        }

        private static bool MimeMatches(string pattern, string type) =>
            pattern == "*/*" || pattern == type || (pattern.EndsWith("/*") && type.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase));
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Receivers = 2,
        Services = 4,
        MatchDefaultOnly = 65536,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
        LayoutDirection = 8192,
        FontScale = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ForegroundService
    {
        TypeNone = 0,
        DataSync = 1,
        MediaPlayback = 2,
        PhoneCall = 4,
        Location = 8,
    }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        internal string Label { get; set; }

        public string LoadLabel(PackageManager pm) => Label ?? Name;
    }

    public sealed class ApplicationInfo : PackageItemInfo
    {
        public bool Enabled { get; set; } = true;
    }

    public sealed class ActivityInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public sealed partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public sealed class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    /// <summary>The package manager: this app's declared activities, plus apps the host has installed.</summary>
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public sealed class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>
        /// The flags are ignored. Matching is always done as for starting an activity, which
        /// requires CATEGORY_DEFAULT. Android's QueryIntentActivities requires that category only
        /// when MatchDefaultOnly is passed.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            ActivityManager.QueryActivities(intent).Select(m => new ResolveInfo
            {
                ActivityInfo = new ActivityInfo { Name = m.ClassName, PackageName = m.Package, ApplicationInfo = GetApplicationInfo(m.Package, 0) },
            }).ToList();

        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, flags).FirstOrDefault();

        /// <summary>This app's package: its version name is the app assembly's informational version.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == AndroidHost.PackageName ? new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName } : throw new NameNotFoundException(packageName);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            ActivityManager.FindPackage(packageName) is string label
                ? new ApplicationInfo { Name = packageName, PackageName = packageName, Label = label }
                : throw new NameNotFoundException(packageName);
    }
}

namespace Android.Content.Res
{
    public sealed class LocaleList : Java.Lang.Object
    {
        /// <summary>
        /// The list always holds just the default locale, so Size is 1 whatever languages the user
        /// has set. As on Android, an index out of range gives null.
        /// </summary>
        public Java.Util.Locale Get(int index) => index == 0 ? Java.Util.Locale.Default : null;
        public int Size() => 1;
    }

    public sealed partial class Configuration : Java.Lang.Object
    {
        public LocaleList Locales { get; } = new LocaleList();
    }

    /// <summary>The app's resources: the values the host holds (AndroidHost.ResourceValues).</summary>
    public partial class Resources : Java.Lang.Object
    {
        /// <summary>The system's resources (the display metrics), also there before the app runs.</summary>
        public static Resources System { get; } = new Resources();

        internal Theme AppTheme { get; } = new Theme();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id) => (string)Get(id);

        /// <summary>
        /// The theme argument is ignored here, and the stored value is simply cast to int.
        /// </summary>
        public int GetColor(int id, Theme theme) => (int)Get(id);

        private static object Get(int id) =>
            AndroidHost.ResourceValues.TryGetValue(id, out var value) ? value : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        public sealed class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public sealed class Theme : Java.Lang.Object
        {
            /// <summary>The styles applied, in order (there is nothing to draw with them).</summary>
            public List<int> AppliedStyles { get; } = new List<int>();

            public void ApplyStyle(int resId, bool force) => AppliedStyles.Add(resId);

            /// <summary>
            /// Nothing is resolved: this always gives false and leaves outValue untouched. Android
            /// looks the attribute up in the styles applied to the theme.
            /// </summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs) => false;
        }
    }
}
