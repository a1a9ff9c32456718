// Stand-in for the parts of Android.App and Android.Content that the M4A app's libraries call: framework
// fragments (added to an activity's container, following its lifecycle, with a back stack), the main thread's
// synchronization context, intent extras, permissions (all granted) and the local broadcast manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public sealed partial class ServiceAttribute
    {
        /// <summary>The process the service runs in; the host runs every component in the app's one process.</summary>
        public string Process { get; set; }
    }

    public partial class Application
    {
        public static System.Threading.SynchronizationContext SynchronizationContext => new LooperSynchronizationContext(Looper.MainLooper);

        /// <summary>The app's process starts with its application: the personal folder (SpecialFolder.Personal) is the app's
        /// files directory, as on Android, and the library resource ids are the app's.</summary>
        private readonly bool processStarted = StartProcess();

        private static bool StartProcess()
        {
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", AndroidHost.AppDirectory("files").AbsolutePath);
            Android.Runtime.ResourceDesignerAttribute.UpdateLibraryIds();
            return true;
        }
    }

    public partial class Activity
    {
        private FragmentManager fragmentManager;

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        /// <summary>Called once after the first OnStart.</summary>
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }

        /// <summary>Fragments follow the activity; after a resume comes OnPostResume, as Android calls it.</summary>
        private void AfterDispatch(State state)
        {
            fragmentManager?.MoveTo(state);
            if (state == State.Resumed)
            {
                OnPostResume();
                InvalidateOptionsMenu();
            }
        }
    }

    /// <summary>A fragment: its lifecycle follows its activity's from the time a transaction adds it.</summary>
    public partial class Fragment : Java.Lang.Object
    {
        private int level;
        private ViewGroup container;

        public Activity Activity { get; internal set; }
        public string Tag { get; internal set; }
        /// <summary>The container's id (Android's Fragment.Id; named apart so the app's own Id aliases resolve).</summary>
        internal int ContainerId { get; set; }
        public View View { get; private set; }
        public bool IsAdded => Activity != null;
        public bool IsResumed => level == 3;
        public FragmentManager FragmentManager => Activity?.FragmentManager;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        /// <summary>Steps up or down to the level (0 gone, 1 created, 2 started, 3 resumed).</summary>
        internal void MoveTo(int target)
        {
            for (; level < target; level++)
            {
                if (level == 0)
                {
                    // The saved state is always null here, so fragments never get back the state
                    // that Android passes in when it re-creates them.
                    OnCreate(null);
                    container = Activity.FindViewById<ViewGroup>(ContainerId);
                    View = OnCreateView(LayoutInflater.From(Activity), container, null);
                    if (View != null)
                        container?.AddView(View);
                    OnActivityCreated(null);
                }
                else if (level == 1)
                    OnStart();
                else
                    OnResume();
            }

            for (; level > target; level--)
            {
                if (level == 3)
                    OnPause();
                else if (level == 2)
                    OnStop();
                else
                {
                    OnDestroy();
                    container?.RemoveView(View);
                    View = null;
                }
            }
        }
    }

    public sealed partial class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private readonly Stack<List<(Fragment Fragment, bool Add)>> backStack = new Stack<List<(Fragment, bool)>>();

        internal FragmentManager(Activity activity) => this.activity = activity;

        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id);

        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

        public bool ExecutePendingTransactions()
        {
            var run = pending.ToList();
            pending.Clear();
            foreach (var transaction in run)
            {
                var done = transaction.Ops.SelectMany(Execute).ToList();
                if (transaction.BackStack)
                    backStack.Push(done);
            }

            return run.Count > 0;
        }

        /// <summary>Undoes the last transaction put on the back stack; false if there is none.</summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0)
                return false;
            foreach (var (fragment, add) in backStack.Pop().AsEnumerable().Reverse())
                Apply(fragment, !add);
            return true;
        }

        internal void Commit(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
        }

        internal void MoveTo(Activity.State state) => added.ToList().ForEach(f => f.MoveTo(Level(state)));

        private static int Level(Activity.State state) => state switch
        {
            Activity.State.Resumed => 3,
            Activity.State.Started or Activity.State.Paused => 2,
            Activity.State.Created or Activity.State.Stopped => 1,
            _ => 0,
        };

        private IEnumerable<(Fragment, bool)> Execute((Fragment Fragment, int Container, string Tag, bool Replace, bool Add) op)
        {
            var done = new List<(Fragment, bool)>();
            if (op.Replace)
                done.AddRange(added.Where(f => f.ContainerId == op.Container).ToList().Select(f => (Apply(f, false), false)));
            if (op.Add)
            {
                op.Fragment.ContainerId = op.Container;
                op.Fragment.Tag = op.Tag ?? op.Fragment.Tag;
            }

            done.Add((Apply(op.Fragment, op.Add), op.Add));
            return done;
        }

        private Fragment Apply(Fragment fragment, bool add)
        {
            if (add)
            {
                fragment.Activity = activity;
                added.Add(fragment);
                fragment.MoveTo(Level(activity.Lifecycle));
            }
            else if (added.Remove(fragment))
            {
                fragment.MoveTo(0);
                fragment.Activity = null;
            }

            return fragment;
        }
    }

    public sealed partial class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;

        internal FragmentTransaction(FragmentManager manager) => this.manager = manager;

        internal List<(Fragment Fragment, int Container, string Tag, bool Replace, bool Add)> Ops { get; } = new List<(Fragment, int, string, bool, bool)>();

        internal bool BackStack { get; private set; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(fragment, containerViewId, tag, false, true);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(fragment, containerViewId, tag, true, true);

        public FragmentTransaction Remove(Fragment fragment) => Op(fragment, fragment.ContainerId, null, false, false);

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored in this stub, so an entry can't be found by name, whereas
            // Android keeps the name on the back stack entry.
            BackStack = true;
            return this;
        }

        public int Commit()
        {
            manager.Commit(this);
            // This stub returns 0 for every commit, whereas Android returns the back stack entry's
            // identifier, or a negative number when the transaction was not added to the back
            // stack.
            return 0;
        }

        private FragmentTransaction Op(Fragment fragment, int container, string tag, bool replace, bool add)
        {
            Ops.Add((fragment, container, tag, replace, add));
            return this;
        }
    }
}

namespace Android.Content
{
    public partial class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";

        public virtual Java.IO.File ExternalCacheDir => Android.App.AndroidHost.AppDirectory("external-cache");
    }

    public partial class Intent
    {
        public const string ActionShutdown = "android.intent.action.ACTION_SHUTDOWN";

        public Intent SetClassName(string packageName, string className) => SetComponent(new ComponentName(packageName, className));

        public Intent PutExtra(string name, string[] value) { Put(b => b.Put(name, value)); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Put(b => b.Put(name, value)); return this; }
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { Put(b => b.Put(name, value)); return this; }

        public Bundle GetBundleExtra(string name) => extras?.GetParcelable(name) as Bundle;
    }
}

namespace Android.Content.PM
{
    public sealed partial class PackageInfo
    {
        /// <summary>
        /// Every package reports version code 1 unless the code sets another, whereas Android
        /// reports the versionCode from the package's manifest.
        /// </summary>
        public int VersionCode { get; set; } = 1;
    }

    public partial class PackageManager
    {
        /// <summary>Every permission is granted here.</summary>
        public Permission CheckPermission(string permName, string packageName) => Permission.Granted;

        /// <summary>The services of installed apps named by the intent (their packages' services are not declared here).</summary>
        public IList<ResolveInfo> QueryIntentServices(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, flags);
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Broadcasts within the app: receivers registered here get only what is sent here, on the main thread.</summary>
    public sealed partial class LocalBroadcastManager : Java.Lang.Object
    {
        private static readonly LocalBroadcastManager Instance = new LocalBroadcastManager();
        private readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public static LocalBroadcastManager GetInstance(Context context) => Instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
                receivers.Add((receiver, filter));
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                receivers.RemoveAll(r => r.Receiver == receiver);
        }

        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers)
                targets = receivers.Where(r => r.Filter.Matches(intent, false)).Select(r => r.Receiver).ToList();
            targets.ForEach(r => new Handler(Looper.MainLooper).Post(() => r.OnReceive(Android.App.Application.Context, intent)));
            return targets.Count > 0;
        }
    }
}
