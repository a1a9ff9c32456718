/*
 * Hosts the execution engine on its own looper thread inside an Android service and exposes the
 * dependency-injection container to bound clients. OnCreate registers the quit and shutdown
 * receivers, builds the Autofac container from the subclass's modules, resolves the alarm
 * provider, and starts Main. Main prepares a looper, boots and runs the engine, then loops until
 * the looper is quit. Wake-up intents reaching OnStartCommand are handed to the alarm provider,
 * waiting for the looper when needed, and the static WakeLock is released afterwards. The synch
 * monitor hands the looper from Main to OnStartCommand. Halt and OnDestroy quit the looper to end
 * Main.
 */
namespace Pelbevio.Mobile.Forms.Service
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.Content;
    using Autofac;
    using Autofac.Core;
    using Autofac.Core.Registration;
    using Contracts;
    using Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Core;

    /// <summary>
    /// Android root service which provides IMobileServiceProvider interface
    /// Also manage launching of <see cref="IExecutionEngine" /> inside this service
    /// </summary>
    [Service(Process = ":serviceprocess", Exported = false)]
    public abstract class M4AApplicationRootService : global::Android.App.Service, ISynchronizationContextProvider
    {
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private AutofacServiceProvider autofacServiceProvider;
        private BroadcastReceiver localBroadcastReceiver;
        private ShutdownReceiver shutdownReceiver;
        private M4AAlarmProvider alarmProvider;
        /// <summary>
        /// Monitor that publishes looper from Main to an OnStartCommand waiting for it.
        /// </summary>
        private object synch;
        /// <summary>
        /// Set by Main once the looper exists. It stays set after Halt, which marks the halted
        /// state for OnStartCommand.
        /// </summary>
        private SynchronizationContext workerSynchronizationContext;

        /// <summary>
        /// main etask engine manging module init, startup, shutdown
        /// </summary>
        private IExecutionEngine engine;
        private Looper looper;
        private System.Threading.Thread thread;
        /// <summary>
        /// A wake-up intent that arrived while alarmProvider was null, kept for Main to deliver.
        /// </summary>
        private Intent startTimer;

        public static Android.OS.PowerManager.WakeLock WakeLock { get; set; }

        protected Autofac.ILifetimeScope Scope { get; private set; }

        /// <summary>
        /// Called after the base registrations and before Build, so a subclass can add or override
        /// registrations.
        /// </summary>
        protected abstract void BeforeStart(Autofac.ContainerBuilder builder);

        protected abstract IEnumerable<IModule> GetICModules();

        public override void OnDestroy()
        {
            Log.Debug(" OnDestroy");
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(this.localBroadcastReceiver);
            this.UnregisterReceiver(this.shutdownReceiver);
            if (thread != null)
            {
                if (looper != null)
                {
                    // Quitting makes Looper.Loop in Main return so the thread can end.
                    looper.Quit();
                }
                else
                {
                    Log.Warn("Finishing thread with null looper");
                }

                // Main gets two seconds to finish after Quit. Otherwise the thread is aborted and
                // given another half second.
                if (!thread.Join(2000))
                {
                    Log.Error("Thread not finished before timeout");
                    thread.Abort();
                    thread.Join(500);
                }

                thread = null;
                looper = null;
            }

            base.OnDestroy();
            alarmProvider = null;
            startTimer = null;

            // The scope is disposed last. The service is registered ExternallyOwned, so this does
            // not dispose the service itself.
            Scope.Dispose();
        }

        public override void OnCreate()
        {
            // synch is created before any other step, since OnStartCommand and Main both lock it.
            synch = new object();
            base.OnCreate();
            Log.Debug("++M4AApplicationRootService:OnCreate");

            this.localBroadcastReceiver = new LocalBroadcastReceiver(this);

            var filter = new IntentFilter("pelbevio.mobile.forms.ApplicationQuit");
            // Registered for the quit action only, and any intent it receives halts the engine.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(localBroadcastReceiver, filter);

            this.shutdownReceiver = new ShutdownReceiver();
            this.RegisterReceiver(this.shutdownReceiver, new IntentFilter(Intent.ActionShutdown));

            this.InitializeDependencyInjection();

            // The cast requires the IAlarmProvider registration to resolve to an M4AAlarmProvider.
            // Any other type throws InvalidCastException here.
            alarmProvider = (M4AAlarmProvider) this.Scope.Resolve<IAlarmProvider>();

            // Started after the container is built, because Main resolves IExecutionEngine from
            // Scope.
            thread = new System.Threading.Thread(this.Main);
            thread.Start();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.DebugFormat(" OnStartCommand action= action={0} type='{1}' flags = {2} startId = {3}", intent.Action, intent.Type, flags, startId);
            base.OnStartCommand(intent, flags, startId);

            if (intent.Action == "pelbevio.mobile.forms.WakeUpAction")
            {
                if (alarmProvider == null)
                {
                    if (startTimer != null)
                    {
                        Log.ErrorFormat("Not handled previous intent type = {0}", startTimer.Type);
                    }
                    // Only one deferred intent is kept. A newer one replaces the older one, which
                    // is logged as not handled.
                    startTimer = intent;
                }
                else if (looper == null && workerSynchronizationContext != null)
                {
                    // The engine has been halted and its looper quit; only the wake lock held for
                    // this wake-up is released.
                    if (WakeLock != null && WakeLock.IsHeld)
                    {
                        WakeLock.Release();
                    }
                }
                else
                {
                    if (looper == null)
                    {
                        Log.Warn("Waiting for looper initialization");

                        lock (synch)
                        {
                            // Checking again under the lock avoids waiting after Main has already
                            // published the looper and pulsed. Monitor.Wait releases synch so Main
                            // can take it.
                            if (looper == null)
                            {
                                System.Threading.Monitor.Wait(synch);
                            }
                        }
                    }

                    // Runs on the thread that called OnStartCommand. Firing the timer acquires the
                    // provider's own wake lock for the callback.
                    alarmProvider.OnTimer(intent.Type);

                    // The static lock is released from the worker looper, after the messages
                    // already queued there.
                    new Handler(this.looper).Post(
                        () =>
                        {
                            if (WakeLock != null)
                            {
                                Log.DebugFormat("ex-WakeLock.Release {0}", WakeLock.IsHeld);
                                if (WakeLock.IsHeld)
                                {
                                    WakeLock.Release();
                                }
                                else
                                {
                                    Log.ErrorFormat("ex-WakeLock.Release {0}", WakeLock.IsHeld);
                                }
                            }
                        });
                }
            }

            // NotSticky means the system does not restart the service for this intent if the
            // process is killed.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            Log.Debug("OnBind");
            // Each bind gets a new binder, but all of them resolve from the same provider and
            // scope.
            return new ServiceProviderBinder(this.autofacServiceProvider);
        }

        public SynchronizationContext WorkerSynchronizationContext
        {
            get
            {
                return workerSynchronizationContext;
            }
        }

        public SynchronizationContext UiSynchronizationContext
        {
            get
            {
                return global::Android.App.Application.SynchronizationContext;
            }
        }

        protected virtual void Halt()
        {
            if (engine != null)
            {
                // Once the engine is null, a later Halt only calls StopSelf.
                this.engine.Halt();

                this.looper.Quit();
                // A null looper together with the still-set worker context is what OnStartCommand
                // treats as halted.
                this.looper = null;
                this.engine = null;
            }

            this.StopSelf();
        }

        private void InitializeDependencyInjection()
        {
            var moduleBuilder = new ContainerBuilder();

            foreach (var module in this.GetICModules())
            {
                // Null modules are skipped rather than passed to Autofac.
                if (module != null)
                {
                    moduleBuilder.RegisterModule(module);
                }
            }

            this.autofacServiceProvider = new AutofacServiceProvider();
            moduleBuilder.RegisterInstance(this.autofacServiceProvider).As<IMobileServiceProvider>().SingleInstance();
            // ExternallyOwned keeps Autofac from disposing the service when the scope is disposed.
            moduleBuilder.RegisterInstance(this).As<Context>().SingleInstance().ExternallyOwned();
            moduleBuilder.RegisterInstance(this).As<ISynchronizationContextProvider>().SingleInstance().ExternallyOwned();

            BeforeStart(moduleBuilder);

            Scope = moduleBuilder.Build();

            // Before this call, GetService on the provider returns null.
            this.autofacServiceProvider.SetScope(Scope);
        }

        private void Main()
        {
            Log.Debug("Main thread started");
            try
            {
                lock (synch)
                {
                    global::Android.OS.Looper.Prepare();
                    looper = global::Android.OS.Looper.MyLooper();
                    // Publishing the looper and pulsing under synch wakes an OnStartCommand that
                    // is waiting for the looper.
                    System.Threading.Monitor.Pulse(synch);
                }

                workerSynchronizationContext = new HandlerSynchronizationContext(looper);

                Log.Debug("++Resolve<IExecutionEngine>");
                this.engine = this.Scope.Resolve<IExecutionEngine>();
                Log.Debug("--Resolve<IExecutionEngine>");

                if (this.engine != null)
                {
                    // Boot and Run execute on this thread before Loop starts, so messages posted
                    // to the looper meanwhile wait until Looper.Loop begins.
                    this.engine.Boot(null);

                    this.engine.Run();
                }

                if (startTimer != null)
                {
                    // A wake-up that arrived before the alarm provider existed is delivered once
                    // the engine is running, and its wake lock is released.
                    alarmProvider.OnTimer(startTimer.Type);
                    Log.Debug("ex-WakeLock.Release 2");
                    WakeLock.Release();
                    startTimer = null;
                }

                Log.Debug("Main thread Looper started");
                // Blocks until the looper is quit by Halt or OnDestroy.
                Looper.Loop();
            }
            finally
            {
                Log.Warn("Execution engine main thread finished!!!");
                if (startTimer != null)
                {
                    // startTimer still being set means the deferred wake-up was never delivered,
                    // so its wake lock is released here.
                    WakeLock.Release();
                }
            }
        }

        /// <summary>
        /// Wraps  <see cref="AutofacServiceProvider"/> for mobile interface
        /// </summary>
        class ServiceProviderBinder : global::Android.OS.Binder, IMobileServiceProvider
        {
            private readonly AutofacServiceProvider service;

            public ServiceProviderBinder(AutofacServiceProvider provider)
            {
                this.service = provider;
            }

            public object GetService(Type serviceType)
            {
                return this.service.GetService(serviceType);
            }
        }

        class LocalBroadcastReceiver : BroadcastReceiver
        {
            private readonly M4AApplicationRootService parent;
            public LocalBroadcastReceiver(M4AApplicationRootService service)
            {
                this.parent = service;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // Any received intent halts the engine and stops the service.
                this.parent.Halt();
            }
        }

        /// Autofac aware implementation of <see cref="IMobileServiceProvider"/>.
        class AutofacServiceProvider : IMobileServiceProvider
        {
            private ILifetimeScope scope;
            private ILog logger;

            /// <summary>
            /// Get registered service.
            /// </summary>
            /// <param name="requestedType">Base type which should be provided.</param>
            /// <returns>Implementation of base type or null if exception occeured.</returns>
            public object GetService(Type requestedType)
            {
                if (this.scope == null)
                {
                    // Before SetScope, logger is null too, so this returns null without logging.
                    this.logger?.Error(new MemberAccessException("The application's lifetime scope is not yet initialized."));

                    return null;
                }

                try
                {
                    return this.scope.Resolve(requestedType);
                }
                catch (ComponentNotRegisteredException ex)
                {
                    this.logger?.Error($"No implementation of the requested type {requestedType?.FullName} has been registered at startup.", ex);
                }
                catch (DependencyResolutionException ex)
                {
                    this.logger?.Error($"An exception occurred while trying to resolve the implementation of the requested type {requestedType?.FullName}.", ex);
                }

                // Only registration and resolution failures become null. Any other exception from
                // Resolve reaches the caller.
                return null;
            }

            /// <summary>
            /// Set scope from which implementation should be retrieved.
            /// </summary>
            /// <param name="lifetimeScope">Scope to set.</param>
            public void SetScope(ILifetimeScope lifetimeScope)
            {
                this.scope = lifetimeScope;

                // The logger is created only when a scope is set, so earlier failed lookups are
                // not logged.
                this.logger = LogManager.GetLogger(typeof(AutofacServiceProvider));
            }
        }
    }
}
