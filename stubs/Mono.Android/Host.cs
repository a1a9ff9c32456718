// Stand-in for what the Android system does for an app: the host API (AndroidHost) that a test or the start
// uses, and ActivityManager, which creates the app's components by their type and drives their lifecycle on
// the main thread. Other apps exist only as intent filters installed by AndroidHost.InstallApp.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using State = Android.App.Activity.State;

namespace Android.App
{
    /// <summary>An activity of another app that the app started; a test finishes it with a result.</summary>
    public sealed class ExternalActivity
    {
        internal ExternalActivity(string packageName, Intent intent, Activity caller, int requestCode)
        {
            PackageName = packageName;
            Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
        }

        public string PackageName { get; }
        public Intent Intent { get; }
        public Activity Caller { get; }
        public int RequestCode { get; }

        /// <summary>Closes it: the caller gets the result (if it asked for one) and comes back to the front.</summary>
        public void Finish(Result resultCode = Result.Canceled, Intent data = null) => AndroidHost.Post(() => ActivityManager.FinishExternal(this, resultCode, data));
    }

    public static partial class AndroidHost
    {
        internal static readonly List<AlertDialog> ShownDialogs = new List<AlertDialog>();
        private static Thread mainThread;

        /// <summary>The app's package name (default: the first app assembly's name, lower case).</summary>
        public static string PackageName { get; set; }

        /// <summary>Where the app's private files live (FilesDir, CacheDir); default: local application data/package name.</summary>
        public static string DataDirectory { get; set; }

        internal static string VersionName { get; private set; }

        internal static Java.IO.File AppDirectory(string name)
        {
            var path = Path.Combine(DataDirectory ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), PackageName), name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>The app's resource values (strings, colours as ARGB ints) by id, as its resource table would hold them.</summary>
        public static IDictionary<int, object> ResourceValues { get; } = new ConcurrentDictionary<int, object>();

        /// <summary>The exception that ended the app: escaped to a loop and no UnhandledExceptionRaiser handled it.</summary>
        public static Exception Crash { get; private set; }

        public static bool IsRunning => mainThread?.IsAlive == true;

        public static IReadOnlyList<Activity> Activities => Invoke(() => ActivityManager.Stack.ToList());

        public static Activity ResumedActivity => Invoke(() => ActivityManager.Stack.LastOrDefault(a => a.Lifecycle == State.Resumed));

        public static IReadOnlyList<Service> Services => Invoke(ActivityManager.RunningServices);

        public static IReadOnlyDictionary<int, Notification> Notifications => NotificationManager.Store.Posted;

        public static IReadOnlyList<AlertDialog> Dialogs => Invoke(() => ShownDialogs.ToList());

        public static IReadOnlyList<ExternalActivity> ExternalActivities => Invoke(() => ActivityManager.External.ToList());

        /// <summary>Starts the main thread and creates the application declared in the assemblies (or a plain one).</summary>
        public static void Start(params Assembly[] appAssemblies)
        {
            if (IsRunning)
                throw new InvalidOperationException("The host is running.");
            Crash = null;
            PackageName ??= appAssemblies.First().GetName().Name.ToLowerInvariant();
            VersionName = appAssemblies.First().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? appAssemblies.First().GetName().Version?.ToString();
            Exception error = null;
            using var ready = new ManualResetEventSlim();
            mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                try
                {
                    ActivityManager.Boot(appAssemblies);
                }
                catch (Exception e)
                {
                    error = e;
                }

                ready.Set();
                if (error == null)
                    Looper.Loop();
            }) { Name = "main", IsBackground = true };
            mainThread.Start();
            ready.Wait();
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>
        /// Compiles the app's resource values as aapt would: each string, color and string array of the values XML
        /// files in the directory gets the id that the app's Resource class (its nested String, Color and Array
        /// classes) declares.
        /// </summary>
        public static void LoadResources(Type resourceClass, string valuesDirectory)
        {
            foreach (var file in Directory.GetFiles(valuesDirectory, "*.xml"))
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    bool color = element.Name.LocalName == "color";
                    bool array = element.Name.LocalName == "string-array";
                    var kind = color ? "Color" : element.Name.LocalName == "string" ? "String" : array ? "Array" : null;
                    var field = kind == null ? null : resourceClass.GetNestedType(kind)?.GetField((string)element.Attribute("name"));
                    if (field == null)
                        continue;
                    var hex = element.Value.Trim().TrimStart('#');
                    // Strings and array items are stored as their raw text. Android's resource
                    // compiler also turns backslash escapes into characters, drops the quotes
                    // around quoted text and collapses whitespace outside quotes.
                    ResourceValues[(int)field.GetValue(null)] = color ? (object)int.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber)
                        : array ? element.Elements("item").Select(i => i.Value).ToArray() : element.Value;
                }
            }
        }

        /// <summary>Launches the activity declared MainLauncher, as a tap on the app's icon does.</summary>
        public static void Launch() => Invoke(() => Application.Context.StartActivity(ActivityManager.LauncherIntent()));

        /// <summary>Start, Launch, then runs until Stop (or a crash, which is rethrown).</summary>
        public static void Run(params Assembly[] appAssemblies)
        {
            Start(appAssemblies);
            Launch();
            mainThread.Join();
            if (Crash != null)
                ExceptionDispatchInfo.Throw(Crash);
        }

        /// <summary>Ends the app as the system ends a process: the loop stops, no lifecycle calls, state is dropped.</summary>
        public static void Stop()
        {
            var thread = mainThread;
            Looper.QuitAll();
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
            mainThread = null;
            ActivityManager.Reset();
            ShownDialogs.Clear();
            NotificationManager.Store.Clear();
            AlarmManager.Instance.Clear();
            Android.Locations.LocationManager.Reset();
            Android.Support.V4.Content.LocalBroadcastManager.Reset();
            Android.Hardware.Camera.Reset();
            AndroidEnvironment.Reset();
            Android.Net.ConnectivityManager.Instance.Connected = true;
            Application.Context = null;
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        public static T Invoke<T>(Func<T> func)
        {
            if (Looper.MainLooper?.IsCurrentThread == true)
                return func();
            var task = Post(func);
            while (!task.Wait(100))
            {
                if (!IsRunning)
                    throw new InvalidOperationException("The main loop has stopped.", Crash);
            }

            return task.GetAwaiter().GetResult();
        }

        /// <summary>Posts the action to the main thread; the task ends when it has run.</summary>
        public static Task Post(Action action) => Post<object>(() => { action(); return null; });

        public static Task<T> Post<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Looper.MainLooper.Enqueue(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, 0);
            return done.Task;
        }

        /// <summary>Waits until the main thread has nothing due to run; false if it is still busy after the timeout.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            int quiet = 0;
            while (quiet < 3)
            {
                if (DateTime.UtcNow > end || !IsRunning)
                    return false;
                quiet = Looper.MainLooper.IsIdle ? quiet + 1 : 0;
                Thread.Sleep(10);
            }

            return true;
        }

        /// <summary>The back key: goes to the resumed activity.</summary>
        public static void PressBack() => Invoke(() => ActivityManager.Stack.LastOrDefault(a => a.Lifecycle == State.Resumed)?.OnBackPressed());

        /// <summary>Installs another app that handles the given intents (e.g. a navigation app for "geo:").</summary>
        public static void InstallApp(string packageName, string label, params IntentFilter[] filters) => ActivityManager.Install(packageName, label, filters);

        /// <summary>The device's data connection goes or comes back: the connectivity manager has (no) active network, and
        /// the runtime's NetworkChange raises NetworkAvailabilityChanged, as it does on Android.</summary>
        public static void SetDataConnection(bool connected)
        {
            Android.Net.ConnectivityManager.Instance.Connected = connected;
            var args = Activator.CreateInstance(typeof(System.Net.NetworkInformation.NetworkAvailabilityEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { connected }, null);
            var subscribers = (System.Collections.IDictionary)typeof(System.Net.NetworkInformation.NetworkChange).GetField("s_availabilityChangedSubscribers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var handler in subscribers.Keys.Cast<System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler>().ToArray())
                handler(null, (System.Net.NetworkInformation.NetworkAvailabilityEventArgs)args);
        }

        internal static void Uncaught(Exception e)
        {
            if (AndroidEnvironment.Raise(e))
                return;
            Crash ??= e;
            Looper.MainLooper.Quit();
        }

        internal static Java.Lang.Object GetSystemService(string name) => name switch
        {
            Context.NotificationService => NotificationManager.Store,
            Context.AlarmService => AlarmManager.Instance,
            Context.PowerService => PowerManager.Instance,
            Context.InputMethodService => Android.Views.InputMethods.InputMethodManager.Instance,
            Context.WindowService => Android.Views.WindowManager.Instance,
            Context.LocationService => Android.Locations.LocationManager.Instance,
            Context.ConnectivityService => Android.Net.ConnectivityManager.Instance,
            Context.TelephonyService => Android.Telephony.TelephonyManager.Instance,
            Context.UiModeService => UiModeManager.Instance,
            _ => null,
        };
    }

    internal static class ActivityManager
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<ExternalActivity> External = new List<ExternalActivity>();
        private static readonly Dictionary<Type, ServiceRecord> Services = new Dictionary<Type, ServiceRecord>();
        private static readonly List<(Type Type, IServiceConnection Connection, Intent Intent)> PendingBinds = new List<(Type, IServiceConnection, Intent)>();
        private static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        private static readonly List<(string Package, string Label, IntentFilter[] Filters)> Apps = new List<(string, string, IntentFilter[])>();
        private static List<(Type Type, IntentFilter[] Filters)> activities = new List<(Type, IntentFilter[])>();
        private static List<(Type Type, IntentFilter[] Filters)> services = new List<(Type, IntentFilter[])>();
        private static List<(Type Type, IntentFilter[] Filters)> receivers = new List<(Type, IntentFilter[])>();
        private static Type launcher;
        private static string appLabel;

        private sealed class ServiceRecord
        {
            public Service Service;
            public bool Started;
            public int StartId;
            public IBinder Binder;
            public Intent BindIntent;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        private static void Post(Action action) => Looper.MainLooper.Enqueue(action, 0);

        internal static void Boot(Assembly[] assemblies)
        {
            var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract).ToList();
            List<(Type, IntentFilter[])> Declared<TBase, TAttribute>() where TAttribute : Attribute =>
                types.Where(t => typeof(TBase).IsAssignableFrom(t) && t.IsDefined(typeof(TAttribute), false))
                    .Select(t => (t, t.GetCustomAttributes<IntentFilterAttribute>().Select(f => new IntentFilter(f)).ToArray())).ToList();
            activities = Declared<Activity, ActivityAttribute>();
            services = Declared<Service, ServiceAttribute>();
            receivers = Declared<BroadcastReceiver, BroadcastReceiverAttribute>();
            launcher = activities.Select(a => a.Type).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false)) ?? typeof(Application);
            appLabel = appType.GetCustomAttribute<ApplicationAttribute>()?.Label ?? AndroidHost.PackageName;
            IntentFilter Settings(string action, string scheme = null)
            {
                var filter = new IntentFilter(action);
                filter.AddCategory(Intent.CategoryDefault);
                if (scheme != null)
                    filter.AddDataScheme(scheme);
                return filter;
            }

            Install("com.android.settings", "Settings", Settings(Android.Provider.Settings.ActionSettings), Settings(Android.Provider.Settings.ActionLocationSourceSettings),
                Settings(Android.Provider.Settings.ActionApplicationDetailsSettings, "package"));
            var app = (Application)Create(appType);
            Application.Context = app;
            app.OnCreate();
        }

        internal static void Reset()
        {
            Stack.Clear();
            External.Clear();
            Services.Clear();
            PendingBinds.Clear();
            Apps.Clear();
            lock (Receivers)
                Receivers.Clear();
            lock (Sticky)
            {
                Sticky.Clear();
                Sticky.AddRange(DefaultSticky());
            }
        }

        internal static void Install(string packageName, string label, params IntentFilter[] filters)
        {
            lock (Apps)
                Apps.Add((packageName, label, filters));
        }

        internal static string FindPackage(string packageName)
        {
            lock (Apps)
                return packageName == AndroidHost.PackageName ? appLabel : Apps.FirstOrDefault(a => a.Package == packageName).Label;
        }

        internal static Intent LauncherIntent() =>
            new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(AndroidHost.PackageName, launcher?.FullName ?? throw new ActivityNotFoundException("No activity is declared MainLauncher.")))
                .AddFlags(ActivityFlags.NewTask);

        private static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ctor
                ? ctor.Invoke(null)
                : Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);

        private static Type Resolve(Intent intent, List<(Type Type, IntentFilter[] Filters)> declared, bool forActivity)
        {
            if (intent.Component != null)
            {
                if (intent.Component.PackageName != AndroidHost.PackageName)
                    return null;
                var name = intent.Component.ClassName;
                // If no declared type has that name, this falls back to any loaded type with that
                // full name, declared or not. On Android, a component missing from the manifest is
                // not found and cannot be started.
                return declared.Select(d => d.Type).FirstOrDefault(t => t.FullName == name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            }

            if (intent.Package != null && intent.Package != AndroidHost.PackageName)
                return null;
            return declared.FirstOrDefault(d => d.Filters.Any(f => f.Matches(intent, forActivity))).Type;
        }

        private static string ResolveApp(Intent intent)
        {
            lock (Apps)
                return Apps.FirstOrDefault(a => intent.Component?.PackageName == a.Package || (intent.Component == null && a.Filters.Any(f => f.Matches(intent, true)))).Package;
        }

        internal static IEnumerable<(string Package, string ClassName)> QueryActivities(Intent intent)
        {
            var own = Resolve(intent, activities, true);
            var list = own == null ? new List<(string, string)>() : new List<(string, string)> { (AndroidHost.PackageName, own.FullName) };
            lock (Apps)
                list.AddRange(Apps.Where(a => intent.Component?.PackageName == a.Package || (intent.Component == null && a.Filters.Any(f => f.Matches(intent, true)))).Select(a => (a.Package, a.Package + ".MainActivity")));
            return list;
        }

        // ---- activities

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = Resolve(intent, activities, true);
            var app = type == null ? (intent.Action == Intent.ActionChooser ? "android" : ResolveApp(intent)) : null;
            if (type == null && app == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            // Nothing checks for NewTask when the context is not an activity. Android throws when
            // a non-activity context starts an activity without that flag.
            var caller = from as Activity;
            Post(() =>
            {
                if (type != null)
                {
                    Launch(type, intent, caller, requestCode);
                    return;
                }

                External.Add(new ExternalActivity(app, intent, caller, requestCode));
                if (Stack.LastOrDefault() is Activity top)
                {
                    Step(top, State.Paused);
                    Step(top, State.Stopped);
                }
            });
        }

        private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var top = Stack.LastOrDefault();
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
            {
                foreach (var activity in Stack.AsEnumerable().Reverse().ToList())
                    Destroy(activity);
                top = null;
            }

            var singleTop = attribute?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            // SingleInstance is handled like SingleTask, inside the one shared stack. Android
            // gives a SingleInstance activity a task of its own. This stub keeps no tasks at all,
            // so NewTask and MultipleTask change nothing here.
            var singleTask = attribute?.LaunchMode >= Android.Content.PM.LaunchMode.SingleTask;
            var existing = singleTask ? Stack.LastOrDefault(a => a.GetType() == type)
                : intent.Flags.HasFlag(ActivityFlags.ClearTop) ? Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing)
                : singleTop && top?.GetType() == type ? top : null;
            if (existing != null && !existing.IsFinishing)
            {
                // The activities above it end; with ClearTop alone it takes no new intent: it ends with them, and a new
                // one starts in its place.
                var takesIntent = singleTask || singleTop;
                foreach (var ended in Stack.SkipWhile(a => a != existing).Skip(takesIntent ? 1 : 0).Reverse().ToList())
                    Destroy(ended);
                if (takesIntent)
                {
                    Step(existing, State.Paused);
                    existing.PerformNewIntent(intent);
                    Bring(existing);
                    return;
                }

                top = null;
            }

            Step(top, State.Paused);
            var created = (Activity)Create(type);
            created.Intent = intent;
            created.Caller = requestCode >= 0 ? caller : null;
            created.RequestCode = requestCode;
            Stack.Add(created);
            Step(created, State.Created);
            Step(created, State.Started);
            Step(created, State.Resumed);
            if (top != null && !top.IsDestroyed)
            {
                if (top.IsFinishing || top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Destroy(top);
                else
                    Step(top, State.Stopped);
            }
        }

        internal static void Recreate(Activity activity) => Post(() =>
        {
            var index = Stack.IndexOf(activity);
            if (index < 0 || activity.IsFinishing)
                return;
            var state = activity.Lifecycle;
            var created = (Activity)Create(activity.GetType());
            created.Intent = activity.Intent;
            created.Caller = activity.Caller;
            created.RequestCode = activity.RequestCode;
            Stack.Where(a => a.Caller == activity).ToList().ForEach(a => a.Caller = created);
            Destroy(activity);
            Stack.Insert(index, created);
            Step(created, State.Created);
            Step(created, State.Started);
            Step(created, state == State.Stopped ? State.Stopped : State.Resumed);
        });

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Post(() =>
            {
                if (activity.IsDestroyed || !Stack.Contains(activity))
                    return;
                bool wasTop = Stack.Last() == activity;
                Step(activity, State.Paused);
                if (activity.Caller is Activity caller && !caller.IsDestroyed)
                    caller.PerformResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (wasTop && Stack.Count > 1)
                    Bring(Stack[Stack.Count - 2]);
                Destroy(activity);
            });
        }

        internal static void FinishExternal(ExternalActivity external, Result resultCode, Intent data)
        {
            if (!External.Remove(external))
                return;
            if (external.RequestCode >= 0 && external.Caller is Activity caller && !caller.IsDestroyed)
                caller.PerformResult(external.RequestCode, resultCode, data);
            if (External.Count == 0 && Stack.LastOrDefault() is Activity top)
                Bring(top);
        }

        private static void Bring(Activity activity)
        {
            if (activity.Lifecycle == State.Stopped)
                Step(activity, State.Started);
            Step(activity, State.Resumed);
        }

        private static void Destroy(Activity activity)
        {
            Step(activity, State.Paused);
            Step(activity, State.Stopped);
            Step(activity, State.Destroyed);
            Stack.Remove(activity);
        }

        /// <summary>Moves the activity to the state if that is its next step, and tells the lifecycle callbacks.</summary>
        private static void Step(Activity activity, State state)
        {
            if (activity == null)
                return;
            var from = activity.Lifecycle;
            var app = (Application)Application.Context;
            var callbacks = app.Callbacks.ToList();
            switch (state)
            {
                case State.Created:
                    activity.PerformCreate();
                    // The saved-state argument is always null here, also for an activity made by
                    // Recreate. When Android recreates an activity, it passes the bundle saved
                    // from the old instance.
                    callbacks.ForEach(c => c.OnActivityCreated(activity, null));
                    break;
                case State.Started when from == State.Created || from == State.Stopped:
                    activity.PerformStart(from == State.Stopped);
                    callbacks.ForEach(c => c.OnActivityStarted(activity));
                    break;
                case State.Resumed when from == State.Started || from == State.Paused:
                    activity.PerformResume();
                    callbacks.ForEach(c => c.OnActivityResumed(activity));
                    break;
                case State.Paused when from == State.Resumed:
                    activity.PerformPause();
                    callbacks.ForEach(c => c.OnActivityPaused(activity));
                    break;
                case State.Stopped when from == State.Paused || from == State.Started:
                    activity.PerformStop();
                    callbacks.ForEach(c => c.OnActivityStopped(activity));
                    break;
                case State.Destroyed when from != State.Destroyed:
                    activity.PerformDestroy();
                    callbacks.ForEach(c => c.OnActivityDestroyed(activity));
                    break;
            }
        }

        // ---- services

        internal static List<Service> RunningServices() => Services.Values.Select(r => r.Service).ToList();

        private static Type ResolveService(Intent intent) => Resolve(intent, services, false);

        private static ServiceRecord Record(Type type)
        {
            if (Services.TryGetValue(type, out var record))
                return record;
            record = new ServiceRecord { Service = (Service)Create(type) };
            Services[type] = record;
            record.Service.OnCreate();
            foreach (var pending in PendingBinds.Where(p => p.Type == type).ToList())
            {
                PendingBinds.Remove(pending);
                Connect(record, pending.Connection, pending.Intent);
            }

            return record;
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = ResolveService(intent);
            if (type == null)
                return null;
            Post(() =>
            {
                var record = Record(type);
                record.Started = true;
                record.Service.OnStartCommand(intent, 0, ++record.StartId);
            });
            return new ComponentName(AndroidHost.PackageName, type.FullName);
        }

        internal static void EnqueueWork(Type type, Intent work) => Post(() => ((AndroidX.Core.App.JobIntentService)Record(type).Service).Enqueue(work));

        internal static bool StopService(Intent intent)
        {
            var type = ResolveService(intent);
            if (type != null)
                Post(() => Stop(type));
            return type != null;
        }

        internal static void StopService(Service service) => Post(() => Stop(service.GetType()));

        private static void Stop(Type type)
        {
            if (!Services.TryGetValue(type, out var record))
                return;
            record.Started = false;
            if (record.Connections.Count == 0)
                DestroyService(record);
        }

        private static void DestroyService(ServiceRecord record)
        {
            Services.Remove(record.Service.GetType());
            record.Service.StopForeground(StopForegroundFlags.Remove);
            record.Service.OnDestroy();
        }

        internal static bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            var type = ResolveService(intent);
            if (type == null)
                return false;
            Post(() =>
            {
                if (!Services.ContainsKey(type) && !flags.HasFlag(Bind.AutoCreate))
                    PendingBinds.Add((type, connection, intent));
                else
                    Connect(Record(type), connection, intent);
            });
            return true;
        }

        private static void Connect(ServiceRecord record, IServiceConnection connection, Intent intent)
        {
            if (record.BindIntent == null)
            {
                record.BindIntent = intent;
                // OnBind runs only for the first bind and again only after every connection has
                // gone. Android calls it once for each distinct intent, compared as FilterEquals
                // does, and reuses the binder it got for that intent.
                record.Binder = record.Service.OnBind(intent);
            }

            record.Connections.Add(connection);
            var name = new ComponentName(AndroidHost.PackageName, record.Service.GetType().FullName);
            var binder = record.Binder;
            Post(() =>
            {
                if (binder != null && record.Connections.Contains(connection))
                    connection.OnServiceConnected(name, binder);
            });
        }

        internal static void UnbindService(IServiceConnection connection) => Post(() =>
        {
            PendingBinds.RemoveAll(p => p.Connection == connection);
            foreach (var record in Services.Values.Where(r => r.Connections.Remove(connection) && r.Connections.Count == 0).ToList())
            {
                record.Service.OnUnbind(record.BindIntent);
                record.BindIntent = null;
                if (!record.Started)
                    DestroyService(record);
            }
        });

        // ---- broadcasts

        /// <summary>The system's sticky broadcasts, at first: the battery is full and on battery power.</summary>
        private static readonly List<Intent> Sticky = new List<Intent>(DefaultSticky());

        private static Intent[] DefaultSticky() => new[]
        {
            new Intent(Intent.ActionBatteryChanged).PutExtra(Android.OS.BatteryManager.ExtraLevel, 100).PutExtra(Android.OS.BatteryManager.ExtraScale, 100).PutExtra(Android.OS.BatteryManager.ExtraPlugged, 0)
                .PutExtra(Android.OS.BatteryManager.ExtraStatus, (int)Android.OS.BatteryStatus.Discharging),
        };

        /// <summary>Replaces the sticky broadcast of the intent's action (as the system does for the battery) and sends it.</summary>
        internal static void SendStickyBroadcast(Intent intent)
        {
            lock (Sticky)
            {
                Sticky.RemoveAll(i => i.Action == intent.Action);
                Sticky.Add(new Intent(intent));
            }

            SendBroadcast(intent);
        }

        /// <summary>Registers the receiver (none: only asks) and returns the sticky broadcast the filter matches.</summary>
        internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
            {
                lock (Receivers)
                    Receivers.Add((context, receiver, filter));
            }

            lock (Sticky)
                return Sticky.FirstOrDefault(i => filter.Matches(i, false)) is Intent sticky ? new Intent(sticky) : null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        internal static void SendBroadcast(Intent intent) => Post(() =>
        {
            if (intent.Component == null)
            {
                List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> registered;
                lock (Receivers)
                    registered = Receivers.Where(r => r.Filter.Matches(intent, false)).ToList();
                foreach (var r in registered)
                    r.Receiver.OnReceive(r.Context, intent);
            }

            var declared = intent.Component != null ? new[] { Resolve(intent, receivers, false) }.Where(t => t != null)
                : receivers.Where(r => (intent.Package == null || intent.Package == AndroidHost.PackageName) && r.Filters.Any(f => f.Matches(intent, false))).Select(r => r.Type);
            foreach (var type in declared.ToList())
                ((BroadcastReceiver)Create(type)).OnReceive(Application.Context, intent);
        });
    }
}
