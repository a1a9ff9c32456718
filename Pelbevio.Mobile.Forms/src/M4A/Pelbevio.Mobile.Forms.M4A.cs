/*
 * An Android base activity that hosts a presenter and a connection to a bound service, plus a map
 * from interaction types to activity types. OnCreate builds a main-looper Handler and an
 * M4AActivityServiceBinder, which binds to and starts the service named by the concrete activity's
 * ServiceBindAttribute. OnPostCreate then builds the presenter from the PresenterAttribute type,
 * passing the activity and the binder. Work posted through RunOnInteractionThread comes back
 * through HandleMessage on the UI thread. Listeners registered with BindService are told when the
 * service connects or disconnects. OnDestroy drops pending messages and disposes the presenter and
 * then the binder, which unbinds the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.Mobile.Forms.M4A
{
    /// <summary>
    /// Extended plugin activity declaration
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public interface IM4AInteractionMap
    {
        /// <summary>
        /// Get Activity types of interaction
        /// </summary>
        /// <param name="interactionType">interaction type</param>
        /// <returns>activity type</returns>
        Type GetActivityType(Type interactionType);

        /// <summary>
        /// M4A interaction map plugin declaration
        /// </summary>
        /// <param name="interactionType">M4A interaction</param>
        /// <param name="activityType">desired Activity type</param>
        void RegisterActivity(Type interactionType, Type activityType);
    }

    /// <summary>
    /// M4A interaction map plugin declaration
    /// </summary>
    public class M4AInteractionMap : IM4AInteractionMap
    {
        /// <summary>
        /// plugin interaction map
        /// </summary>
        private readonly Dictionary<Type, Type> map = new Dictionary<Type, Type>(5);

        /// <summary>
        /// Get Activity types of interaction
        /// </summary>
        /// <param name="interactionType">interaction type</param>
        /// <returns>activity type</returns>
        public Type GetActivityType(Type interactionType)
        {
            // The Dictionary indexer throws KeyNotFoundException for an interaction type that was
            // never registered, so callers need a matching RegisterActivity call first.
            return this.map[interactionType];
        }

        /// <summary>
        /// M4A interaction map plugin declaration
        /// </summary>
        /// <param name="interactionType">M4A interaction</param>
        /// <param name="activityType">desired Activity type</param>
        public void RegisterActivity(Type interactionType, Type activityType)
        {
            // Add throws ArgumentException when the interaction type is already registered, so
            // each type maps to exactly one activity and a second registration does not overwrite
            // the first.
            this.map.Add(interactionType, activityType);
        }
    }

    /// <summary>
    /// M4A interaction declaration
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public abstract class M4APresenterActivity : Activity, IM4AInteraction, Handler.ICallback
    {
        /// <summary>
        /// Used as the message "what" value, so HandleMessage and OnDestroy only touch messages
        /// posted by RunOnInteractionThread.
        /// </summary>
        private const int MessageId = 11111;
        /// <summary>
        /// Created in OnCreate, handed to the presenter and returned by GetServiceProvider; it is
        /// null before OnCreate and after OnDestroy.
        /// </summary>
        private M4AActivityServiceBinder activityServiceBinder = null;

        /// <summary>
        /// Stays null when the concrete class has no PresenterAttribute or the presenter type lacks
        /// the expected constructor, and is reset to null in OnDestroy.
        /// </summary>
        private IM4APresenter presenter;

        /// <summary>
        /// Bound to the main looper with this activity as its callback, so every posted action runs
        /// on the UI thread.
        /// </summary>
        private Handler handler;

        protected M4APresenterActivity() {
        }

        /// <summary>
        /// raised when a started activity returns its result
        /// </summary>
        public event EventHandler<ActivityResultEventArgs> ActivityResult;

        /// <summary>
        /// Assigned in OnCreate; members that log depend on OnCreate having run first.
        /// </summary>
        protected ILog Log { get; private set; }

        /// <summary>
        /// The default of -1 names no container; activities that show fragments through
        /// ShowSubInteraction override it with the id of their container view.
        /// </summary>
        protected virtual int SubinteractionViewId
        {
            get { return -1; }
        }

        /// <summary>
        /// handle back in thread
        /// </summary>
        /// <param name="msg">list pointer</param>
        /// <returns>return true if process fine</returns>
        public bool HandleMessage(Message msg)
        {
            // Returning false for other message ids lets the Handler fall back to its own message
            // handling.
            if (msg.What == MessageId)
            {
                try
                {
                    // A null presenter means the message arrived before OnPostCreate or after
                    // OnDestroy; this is only logged and the action still runs.
                    if (this.presenter == null)
                    {
                        this.Log.ErrorFormat("HandleMessage message at destoryed activity ? {0}", msg);
                    }

                    ((Java.Lang.Runnable)msg.Obj).Run();
                }
                catch (Exception ex)
                {
                    // Exceptions from the action are logged and swallowed, and the message still
                    // counts as handled.
                    this.Log.ErrorFormat("HandleMessage {0}", ex.Message);
                    this.Log.Error(ex);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Start M4A interaction with plugin command
        /// </summary>
        /// <param name="type">interaction type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="requestCode">result code</param>
        public void StartInteraction(Type type, object parameter, int requestCode = -1)
        {
            // Activity selection and start-up are left entirely to the subclass.
            this.OnStartInteraction(type, parameter, requestCode);
        }

        /// <summary>
        /// run action in M4A thread
        /// </summary>
        /// <param name="action">command</param>
        public void RunOnInteractionThread(Action action)
        {
            try
            {
                // The local copy makes the null check and both calls use the same handler even if
                // OnDestroy clears the field meanwhile; with no handler the action is silently
                // dropped.
                var localHandler = this.handler;
                // The action is queued on the main looper, so even a call made on the UI thread
                // runs it later rather than immediately.
                localHandler?.SendMessage(localHandler?.ObtainMessage(M4APresenterActivity.MessageId, new Java.Lang.Runnable(action)));
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
            }
        }

        /// <summary>
        /// request sub interaction
        /// </summary>
        /// <typeparam name="T">desired sub interaction</typeparam>
        /// <returns>instance of sub interaction</returns>
        public virtual T GetSubInteraction<T>()
            where T : class
        {
            // The activity itself satisfies the request when it implements T.
            if (this is T)
            {
                return this as T;
            }

            // Fragments are only found when they were added with a tag equal to the full name of
            // T.
            var fragment = this.FragmentManager.FindFragmentByTag(typeof(T).FullName);
            if (fragment == null)
            {
                // Committing queued transactions makes a fragment that was committed but not yet
                // attached findable for the single retry.
                this.FragmentManager.ExecutePendingTransactions();
                fragment = this.FragmentManager.FindFragmentByTag(typeof(T).FullName);

                this.Log.DebugFormat("GetSubInteraction {0} f={1}", typeof(T).FullName, fragment);
            }

            if (fragment is T)
            {
                return fragment as T;
            }

            // Null when neither the activity nor a tagged fragment is of type T.
            return null;
        }

        /// <summary>
        /// get navigation token
        /// </summary>
        /// <returns>full bundle with parameters</returns>
        public object GetParameterBundle()
        {
            // Returns null when the starting intent carried no parameter bundle under this key.
            var bundle = this.Intent.GetBundleExtra("pelbevio.mobile.M4A.PARAM");

            if (bundle == null)
            {
                return null;
            }

            // A copy is returned so changes by the caller leave the intent's extras untouched.
            return new Bundle(bundle);
        }

        /// <summary>
        /// set interaction result
        /// </summary>
        /// <param name="bundle">result</param>
        /// <param name="result">result flag</param>
        public void SetResult(object bundle, bool result = true)
        {
            this.Log.Debug("SetResult");

            var intent = new Intent();
            // The cast requires a Bundle or null; any other object throws InvalidCastException.
            intent.PutExtra("result", (Bundle)bundle);

            // A false flag reports Canceled; OnActivityResult in the starting activity reads the
            // bundle back from the "result" extra.
            this.SetResult(result ? Result.Ok : Result.Canceled, intent);
        }

        /// <summary>
        /// finish interaction
        /// </summary>
        public void FinishInteraction()
        {
            this.Log.Debug("FinishInteraction");
            // Finishing delivers the result set by SetResult to the activity that started this
            // one.
            this.Finish();
        }

        protected internal IM4AServiceProvider GetServiceProvider()
        {
            return this.activityServiceBinder;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The declaring type is M4APresenterActivity rather than the subclass, so all
            // subclasses log under the same logger name.
            this.Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            this.Log.Info("OnCreate");

            // Using the main looper means actions posted from any thread run on the UI thread.
            this.handler = new Handler(Looper.MainLooper, this);

            // The binder constructor binds and starts the service at once, which requires a
            // ServiceBindAttribute on the concrete activity class.
            this.activityServiceBinder = new M4AActivityServiceBinder(this);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // Only the runtime type's own attribute counts, because inherited attributes are not
            // searched.
            object[] attrib = this.GetType().GetCustomAttributes(typeof(PresenterAttribute), false);
            if (attrib.GetLength(0) > 0)
            {
                // The presenter type must have a constructor taking exactly (IM4AInteraction,
                // IM4AServiceProvider); otherwise no presenter is created and nothing is logged.
                var con = ((PresenterAttribute)attrib[0])
                    .Type.GetConstructor(new Type[] {
                        typeof(IM4AInteraction),
                        typeof(IM4AServiceProvider)
                    });

                if (con != null)
                {
                    // The binder already exists here because OnPostCreate follows OnCreate; a type
                    // that is not an IM4APresenter leaves presenter null.
                    this.presenter = con.Invoke(new object[] { this, this.activityServiceBinder }) as IM4APresenter;
                }
            }
        }

        protected override void OnDestroy()
        {
            this.Log.Debug("OnDestroy");
            try
            {
                var localHandler = this.handler;
                // Pending interaction messages are discarded, and the handler field is cleared
                // only when such messages were pending.
                if (localHandler != null && localHandler.HasMessages(M4APresenterActivity.MessageId))
                {
                    localHandler.RemoveMessages(M4APresenterActivity.MessageId);
                    this.handler = null;
                }

                if (presenter != null)
                {
                    // The presenter is disposed before the binder, so the service provider it was
                    // given is still live during its disposal.
                    this.presenter.Dispose();
                    this.presenter = null;
                }

                // Disposing the binder disconnects every listener and unbinds the service.
                this.activityServiceBinder?.Dispose();
                this.activityServiceBinder = null;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
            }
            // Outside the try block, so the base call runs even when cleanup throws.
            base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            this.Log.DebugFormat("OnActivityResult {0} {1}", requestCode, resultCode);

            base.OnActivityResult(requestCode, resultCode, data);

            // The delegate is copied so a handler removed between the check and the call cannot
            // cause a null invocation.
            var activityResult = this.ActivityResult;
            if (activityResult != null)
            {
                if (data != null)
                {
                    // A missing "result" extra becomes an empty bundle, so handlers get a bundle
                    // whenever data is present.
                    var bundle = data.GetBundleExtra("result") ?? new Bundle();

                    if (data.Data != null)
                    {
                        // A URI returned by the started activity is passed along as a string under
                        // the "Data" key.
                        bundle.PutString("Data", data.Data.ToString());
                    }

                    // Android's Result.Ok is -1, so only an Ok result counts as success; Canceled
                    // (0) and custom codes report false.
                    activityResult(this, new ActivityResultEventArgs(requestCode, (int)resultCode == -1, bundle));
                }
                else
                {
                    // Without result data the handlers receive a null bundle.
                    activityResult(this, new ActivityResultEventArgs(requestCode, (int)resultCode == -1, null));
                }
            }
        }

        /// <summary>
        /// start interaction
        /// </summary>
        /// <param name="type">interaction type</param>
        /// <param name="parameter">interaction parameter</param>
        /// <param name="requestCode">result code</param>
        protected abstract void OnStartInteraction(Type type, object parameter, int requestCode);

        /// <summary>
        /// show sub interaction
        /// </summary>
        /// <param name="subInteraction">interaction command</param>
        public virtual void ShowSubInteraction(object subInteraction)
        {
            this.Log.DebugFormat("ShowSubInteraction activity = {0} fragment = {1}", this, subInteraction);

            // Arguments that are not fragments are ignored.
            var fragment = subInteraction as Fragment;

            if (fragment != null)
            {
                var oldFragment = this.FragmentManager.FindFragmentById(this.SubinteractionViewId);
                // Showing the fragment that already fills the container does nothing.
                if (oldFragment == fragment)
                {
                    this.Log.DebugFormat("ShowSubInteraction fragment = {1} already active", this, subInteraction);
                    return;
                }

                if (oldFragment != null)
                {
                    // Replacements go on the back stack so Back restores the previous fragment;
                    // the first fragment is added without it, so Back does not empty the
                    // container.
                    this.FragmentManager.BeginTransaction()
                        .Replace(this.SubinteractionViewId, fragment)
                        .AddToBackStack(null)
                        .Commit();
                }
                else
                {
                    this.FragmentManager.BeginTransaction()
                        .Add(this.SubinteractionViewId, fragment)
                        .Commit();
                }
            }
        }

        /// <summary>
        /// show first M4A view
        /// </summary>
        /// <param name="logedin">logged in flag</param>
        public abstract void ShowMainInteraction(bool logedin);

        /// <summary>
        /// quit application
        /// </summary>
        public abstract void ApplicationQuit();
    }

    /// <summary>
    /// Mobile 4 apps binder impl
    /// </summary>
    public class M4AActivityServiceBinder : Java.Lang.Object, IServiceConnection, IM4AServiceProvider
    {
        /// <summary>
        /// One logger shared by all binder instances.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The activity is used both to bind in the constructor and to unbind in Dispose.
        /// </summary>
        private readonly Context activity;

        /// <summary>
        /// One holder per BindService call; the same listener and type can appear more than once.
        /// </summary>
        private readonly IList<M4AConnectionHolder> connectionList = new List<M4AConnectionHolder>(3);

        /// <summary>
        /// Null until the service connects and again after it disconnects, so GetService returns
        /// null in between.
        /// </summary>
        private IMobileServiceProvider binder;

        /// <summary>
        /// Pairs a requested service type with its listener and tracks which service instance the
        /// listener was last given.
        /// </summary>
        private class M4AConnectionHolder
        {
            private readonly Type serviceType;
            private readonly IM4AServiceConnection connection;
            private object service;

            public M4AConnectionHolder(Type serviceType, IM4AServiceConnection connection)
            {
                this.serviceType = serviceType;
                this.connection = connection;
            }

            public object Service
            {
                get
                {
                    return this.service;
                }

                // Callbacks fire only on a change: going from A to B calls OnServiceDisconnect(A)
                // and then OnServiceConnect(B), while setting the same instance again does
                // nothing.
                set
                {
                    if (this.service != value)
                    {
                        if (this.service != null)
                        {
                            this.connection.OnServiceDisconnect(this.serviceType, this.service);
                        }

                        this.service = value;

                        if (this.service != null)
                        {
                            this.connection.OnServiceConnect(this.serviceType, this.service);
                        }
                    }
                }
            }

            public Type ServiceType
            {
                get
                {
                    return this.serviceType;
                }
            }

            public IM4AServiceConnection Listener
            {
                get
                {
                    return this.connection;
                }
            }
        }

        public M4AActivityServiceBinder(Context activity)
        {
            log.Debug("New M4AActivityServiceBinder activity=" + activity);

            this.activity = activity;

            // The first ServiceBindAttribute on the activity's runtime type names the service;
            // without one, attrib[0] throws.
            object[] attrib = activity.GetType().GetCustomAttributes(typeof(ServiceBindAttribute), false);

            activity.BindService(new Intent(activity, ((ServiceBindAttribute)attrib[0]).Type), this, Bind.AboveClient);

            // Starting the service through the application context as well keeps it running apart
            // from this activity's binding.
            Intent startIntent = new Intent("Start", null, Application.Context, ((ServiceBindAttribute)attrib[0]).Type);
            Application.Context.StartService(startIntent);
        }

        public object GetService(Type serviceType)
        {
            return this.binder?.GetService(serviceType);
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            try
            {
                log.Debug("OnServiceConnected M4AActivityServiceBinder activity=" + this.activity + " component=" + name + " service=" + service);

                // When the returned IBinder does not implement IMobileServiceProvider, binder
                // stays null and no listener is fed.
                this.binder = service as IMobileServiceProvider;

                if (this.binder != null)
                {
                    // Only holders still without a service are filled, so listeners already served
                    // by BindService are not notified twice.
                    foreach (var connection in this.connectionList.Where(connection => connection.Service == null))
                    {
                        connection.Service = this.binder.GetService(connection.ServiceType);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            try
            {
                log.Debug("OnServiceDisconnected M4AActivityServiceBinder activity=" + this.activity + " component=" + name);

                // Each connected holder is cleared, which calls its listener's OnServiceDisconnect
                // before the provider is dropped.
                foreach (var connection in this.connectionList.Where(connection => connection.Service != null))
                {
                    connection.Service = null;
                }

                this.binder = null;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void BindService<T>(IM4AServiceConnection connection)
            where T : class
        {
            // A null listener is logged and nothing is registered.
            if (connection != null)
            {
                var holder = new M4AConnectionHolder(typeof(T), connection);
                this.connectionList.Add(holder);

                if (this.binder != null)
                {
                    // With the service already connected, OnServiceConnect fires synchronously
                    // inside this call.
                    holder.Service = this.binder.GetService(typeof(T));
                }
            }
            else
            {
                log.ErrorFormat("BindService connection == null");
            }
        }

        public void UnbindService<T>(T service, IM4AServiceConnection connection)
            where T : class
        {
            // Matches the first holder with the same listener and type whose service is either
            // this instance or was never delivered.
            var toUnbound = this.connectionList.FirstOrDefault(c =>
                c.Listener == connection &&
                (c.Service == service || c.Service == null) &&
                c.ServiceType == typeof(T));

            if (toUnbound != null)
            {
                // Clearing the service notifies the listener of the disconnect before the holder
                // is removed.
                toUnbound.Service = null;
                this.connectionList.Remove(toUnbound);
            }
            else
            {
                log.ErrorFormat("Unknown connection or service {0} {1}", connection, service);
            }
        }

        protected override void Dispose(bool dispose)
        {
            try
            {
                log.DebugFormat("Dispose M4AActivityServiceBinder activity= {0}", this.activity.GetType());
                // Holders still connected at this point are logged as errors; ToList takes a
                // snapshot of them first.
                foreach (var connection in this.connectionList.Where(c => c.Service != null).ToList())
                {
                    log.ErrorFormat("Unbounded service {0} activity= {1}", connection.ServiceType, this.activity.GetType());
                }

                // Reuses the disconnect path with no component name so every listener hears about
                // the disconnect.
                this.OnServiceDisconnected(null);

                // Failures while disconnecting or unbinding are logged as warnings, and the base
                // Dispose still runs.
                this.activity.UnbindService(this);
            }
            catch (Exception ex)
            {
                log.WarnFormat("Dispose M4AActivityServiceBinder");
                log.Warn(ex);
            }

            base.Dispose(dispose);
        }
    }
}
