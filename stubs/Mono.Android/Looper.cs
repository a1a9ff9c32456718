// Stand-in for Android.OS's Looper, Handler and SystemClock: a message loop per thread, with the main
// loop's SynchronizationContext, so awaits on the main thread come back to it as on Android.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.App;

namespace Android.OS
{
    public static class SystemClock
    {
        /// <summary>
        /// Both clocks count from the first use of this class, not from boot as on Android, and
        /// here ElapsedRealtime returns the same value as UptimeMillis, with no sleep time added.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static long UptimeMillis() => Clock.ElapsedMilliseconds;

        public static long ElapsedRealtime() => Clock.ElapsedMilliseconds;
    }

    public sealed partial class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper current;

        /// <summary>The loops of the app's process, which end with it.</summary>
        private static readonly List<Looper> Prepared = new List<Looper>();

        private readonly SortedSet<(long Due, long Seq)> order = new SortedSet<(long, long)>();
        private readonly Dictionary<long, (Action Action, object Token)> messages = new Dictionary<long, (Action, object)>();
        private long seq;
        private bool quit;
        private bool busy;

        private Looper() => Thread = Thread.CurrentThread;

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            if (current != null)
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            current = new Looper();
            lock (Prepared)
                Prepared.Add(current);
        }

        /// <summary>
        /// The process ends: each of its loops stops, as its threads die with it; a loop's thread still at work gets a
        /// few seconds to end before the process's files go.
        /// </summary>
        internal static void QuitAll()
        {
            List<Looper> loops;
            lock (Prepared)
            {
                loops = Prepared.ToList();
                Prepared.Clear();
            }

            loops.ForEach(l => l.Quit());
            foreach (var loop in loops.Where(l => l.Thread != Thread.CurrentThread))
                loop.Thread.Join(TimeSpan.FromSeconds(5));
        }

        internal static void PrepareMainLooper()
        {
            Prepare();
            MainLooper = current;
        }

        /// <summary>
        /// If Prepare was not called on this thread, this throws NullReferenceException, whereas
        /// Android throws a RuntimeException saying no Looper exists.
        /// </summary>
        public static void Loop() => current.Run();

        /// <summary>
        /// This stub lets the main loop quit too, whereas Android throws IllegalStateException when
        /// Quit is called on the main looper.
        /// </summary>
        public void Quit()
        {
            lock (order)
            {
                quit = true;
                Monitor.PulseAll(order);
            }
        }

        internal void Enqueue(Action action, long delayMillis, object token = null)
        {
            lock (order)
            {
                var key = (SystemClock.UptimeMillis() + Math.Max(0, delayMillis), ++seq);
                order.Add(key);
                messages[key.Item2] = (action, token);
                Monitor.PulseAll(order);
            }
        }

        internal void Remove(object token)
        {
            lock (order)
                order.RemoveWhere(k => messages.TryGetValue(k.Seq, out var m) && (token == null || Equals(m.Token, token)) && messages.Remove(k.Seq));
        }

        /// <summary>True when no message is running and none is due.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (order)
                    return !busy && (order.Count == 0 || order.Min.Due > SystemClock.UptimeMillis());
            }
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (order)
                {
                    busy = false;
                    while (!quit && (order.Count == 0 || order.Min.Due > SystemClock.UptimeMillis()))
                        Monitor.Wait(order, order.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, order.Min.Due - SystemClock.UptimeMillis()));
                    if (quit)
                        return;
                    var key = order.Min;
                    order.Remove(key);
                    action = messages[key.Seq].Action;
                    messages.Remove(key.Seq);
                    busy = true;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    AndroidHost.Uncaught(e);
                }
            }
        }
    }

    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper looper;

        public LooperSynchronizationContext(Looper looper) => this.looper = looper;

        public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            Exception error = null;
            looper.Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
            done.Wait();
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper) => Looper = looper;

        public Looper Looper { get; }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            // This stub always enqueues the action and returns true, whereas Android returns false
            // and drops the message once the looper is quitting.
            Looper.Enqueue(action, delayMillis, action);
            return true;
        }

        public void RemoveCallbacks(Action action) => Looper.Remove(action);
    }
}
