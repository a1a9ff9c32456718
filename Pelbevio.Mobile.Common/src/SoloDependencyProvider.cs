using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Common
{
    /// <summary>
    /// Holds the app's one Autofac container. The foreground service and the main activity both
    /// call Init; the first call builds the container. Each activity instance works in a UI scope of
    /// its own, which Scope names while it lives.
    /// </summary>
    public static class SoloDependencyProvider
    {
        private static readonly object sync = new object();

        private static int uiScopeCount;

        private static Task startTask;

        public static ILifetimeScope MainScope { get; private set; }

        /// <summary>
        /// The current UI scope; null before the first BeginUiScope and after its DisposeUiScope.
        /// </summary>
        public static ILifetimeScope Scope { get; private set; }

        public static void Init(params Module[] modules)
        {
            lock (sync)
            {
                if (MainScope != null)
                {
                    return;
                }

                var builder = new ContainerBuilder();
                foreach (var module in modules)
                {
                    builder.RegisterModule(module);
                }

                MainScope = builder.Build();
            }
        }

        /// <summary>
        /// Starts every IStartableTask through the IExecutionEngine once; later calls (each activity
        /// start) return the same task.
        /// </summary>
        public static Task Start()
        {
            lock (sync)
            {
                return startTask ??= MainScope.Resolve<IExecutionEngine>().RunAsync();
            }
        }

        public static ILifetimeScope BeginUiScope()
        {
            lock (sync)
            {
                // The tag tells the scopes apart in the logs.
                return Scope = MainScope.BeginLifetimeScope("UiScope" + ++uiScopeCount);
            }
        }

        /// <summary>
        /// A new activity may begin its scope before the old one is destroyed, so Scope is cleared
        /// only when it is the scope disposed here.
        /// </summary>
        public static void DisposeUiScope(ILifetimeScope scope)
        {
            lock (sync)
            {
                if (Scope == scope)
                {
                    Scope = null;
                }
            }

            scope?.Dispose();
        }

        /// <summary>
        /// Halts what Start started and drops the container, as the end of the app's process does;
        /// for tests that start the app more than once in one process.
        /// </summary>
        internal static void Reset()
        {
            lock (sync)
            {
                if (startTask != null)
                {
                    MainScope.Resolve<IExecutionEngine>().Halt();

                    // A timer callback still running (a synchronisation pass) holds the wake lock; it ends before what it
                    // uses is disposed. The app also leaves the lock held at times, so the wait is short.
                    var alarms = MainScope.ResolveOptional<IAlarmProvider>();
                    SpinWait.SpinUntil(() => alarms?.IsHeld() != true, TimeSpan.FromSeconds(5));
                }

                Scope?.Dispose();
                MainScope?.Dispose();
                MainScope = Scope = null;
                startTask = null;
            }
        }
    }
}
