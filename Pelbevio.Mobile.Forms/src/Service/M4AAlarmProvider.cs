/*
 * Drives named periodic timers through the Android alarm service and runs their callbacks under a
 * partial wake lock. CreateTimer registers a tag with its callback. StartTimer schedules an
 * inexact repeating wake-up alarm whose broadcast intent carries the tag inside its MIME type, and
 * OnTimer, given that type string, fires the matching timer. An alarm for a tag with no registered
 * timer is recorded in pendingCalls with its arrival time. Each fire acquires the shared
 * reference-counted wake lock before dispatching and releases it once the callback returns.
 * CreateTimer must come before StartTimer or RelaseTimer for a tag, or they throw
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Android.App;
using Android.Content;
using Android.OS;
using System.Diagnostics;

namespace Pelbevio.Mobile.Forms.Service
{
    public class M4AAlarmProvider : IAlarmProvider, IDisposable
    {
        public M4AAlarmProvider()
        {
            this.alarmService = (AlarmManager)Application.Context.GetSystemService(global::Android.Content.Context.AlarmService);
            this.wakeLock = ((PowerManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.PowerService)).NewWakeLock(WakeLockFlags.Partial, "M4AAlarmProvider");
            // With reference counting, each Acquire needs its own Release, so overlapping timer
            // callbacks keep the device awake until the last one finishes.
            this.wakeLock.SetReferenceCounted(true);

            refCount = 0;
        }

        public void OnTimer(string type)
        {
            this.log.DebugFormat("OnTimer type={0} ElapsedRealtime = {1} UptimeMillis = {2}", type, SystemClock.ElapsedRealtime(), SystemClock.UptimeMillis());

            // Only types carrying the timer prefix are handled. Anything else is logged and
            // ignored, and no pending entry is made.
            if (!type.StartsWith("vnd.de.pelbevio.mobile.timers/"))
            {
                this.log.ErrorFormat("Unknown timer type {0}", type);
                return;
            }

            // Example: "vnd.de.pelbevio.mobile.timers/sync" gives the tag "sync".
            var tag = type.Substring("vnd.de.pelbevio.mobile.timers/".Length);

            lock (this.timerMap)
            {
                PowerTimer timer;
                if (this.timerMap.TryGetValue(tag, out timer))
                {
                    timer.Fire();
                }
                else
                {
                    this.log.DebugFormat("Add to pending {0}", tag);
                    if (pendingCalls.ContainsKey(tag))
                    {
                        this.log.DebugFormat("Add to pending previous={0}", pendingCalls[tag]);
                    }

                    // A later unmatched alarm for the same tag replaces the earlier entry, so only
                    // the latest arrival time is kept.
                    pendingCalls[tag] = new PendingTimer(ElapsedRealtime());
                }
            }
        }

        public void CreateTimer(Action<CancellationToken> timerCallback, string tag, SynchronizationContext context, TimeSpan? maxExecutionTime = default(TimeSpan?))
        {
            lock (this.timerMap)
            {
                log.DebugFormat("CreateTimer tag={0}", tag);
                // Tags are unique. Registering one twice throws rather than replacing the existing
                // callback.
                if (timerMap.ContainsKey(tag))
                {
                    log.ErrorFormat("Timer already exists tag={0}", tag);
                    throw new ArgumentException("Timer already exists tag=" + tag);
                }

                timerMap.Add(tag, new PowerTimer(this, tag, timerCallback, context, maxExecutionTime));
            }
        }

        public void StartTimer(string tag, TimeSpan dueTime, TimeSpan period)
        {
            this.log.DebugFormat("Start timer {0} {1} {2}", tag, dueTime, period);
            lock (this.timerMap)
            {
                if (!timerMap.ContainsKey(tag))
                {
                    log.ErrorFormat("Timer doesn't exists tag= {0}", tag);
                    throw new ArgumentException("Timer doesn't exists tag= " + tag);
                }

                if (this.pendingCalls.ContainsKey(tag))
                {
                    this.log.DebugFormat("Start timer pending call found {0}", this.pendingCalls[tag].Time);

                    // The pending time is the elapsed-realtime millisecond count at which the
                    // unmatched alarm arrived. dueTime is replaced by period only when now plus
                    // period is still below that value.
                    if (ElapsedRealtime() + period.TotalMilliseconds < this.pendingCalls[tag].Time)
                    {
                        dueTime = period;
                    }
                }
            }

            if (period > TimeSpan.Zero)
            {
                // Example: StartTimer(tag, zero, 15 minutes) fires the callback once right away,
                // drops any pending entry, and sets the first alarm 15 minutes from now.
                if (dueTime <= TimeSpan.Zero)
                {
                    this.log.DebugFormat("Start timer {0} immediately ", tag);
                    this.OnTimer("vnd.de.pelbevio.mobile.timers/" + tag);

                    this.pendingCalls.Remove(tag);

                    dueTime = period;
                }

                // Inexact repeating alarms let the system batch wake-ups, so neither the first
                // time nor the interval is exact. ElapsedRealtimeWakeup counts milliseconds since
                // boot, including sleep, and wakes the device.
                this.alarmService.SetInexactRepeating(
                    AlarmType.ElapsedRealtimeWakeup, 
                    (long)(ElapsedRealtime() + dueTime.TotalMilliseconds),
                    (long)period.TotalMilliseconds, 
                    this.timerMap[tag].PendingIntent);
            }
            else
            {
                this.log.DebugFormat("Timer {0} disabled", tag);
                // A period of zero or less cancels the alarm but leaves the timer registered.
                this.alarmService.Cancel(this.timerMap[tag].PendingIntent);
            }
        }

        public void RelaseTimer(string tag)
        {
            this.log.DebugFormat("RelaseTimer {0}", tag);
            lock (this.timerMap)
            {
                if (!timerMap.ContainsKey(tag))
                {
                    log.ErrorFormat("Timer doesn't exists tag= {0}", tag);
                    throw new ArgumentException("Timer doesn't exists tag=" + tag);
                }

                // The alarm is cancelled before the entry is removed, because its PendingIntent is
                // reachable only through the entry.
                this.alarmService.Cancel(this.timerMap[tag].PendingIntent);
                this.timerMap.Remove(tag);
            }
        }

        /// <summary>
        /// Same clock as the ElapsedRealtimeWakeup alarms, so due times and pending times can be
        /// compared directly.
        /// </summary>
        public long ElapsedRealtime()
        {
            return SystemClock.ElapsedRealtime();
        }

        public void WakeLock(string tag)
        {
            // Each call must be balanced by one WakeUnlock. refCount mirrors the lock's count only
            // for the log lines, and a count above 100 is logged as an error.
            this.wakeLock.Acquire();
            int tmp;
            lock (this.refLocker)
            {
                tmp = ++this.refCount;
            }

            log.DebugFormat("WakeLock {0} {1} refCount {2}", tag, wakeLock.IsHeld, tmp);
            if (tmp > 100)
            {
                log.ErrorFormat("WakeLock {0} {1} refCount {2}", tag, wakeLock.IsHeld, tmp);
            }
        }

        public void WakeUnlock(string tag)
        {
            int tmp;
            lock (this.refLocker)
            {
                // A negative count means more unlocks than locks and is logged as an error. The
                // release below is still attempted.
                tmp = --this.refCount;
            }

            log.DebugFormat("++WakeUnlock {0} {1} refCount {2}", tag, wakeLock.IsHeld, tmp);
            if (tmp < 0)
            {
                log.ErrorFormat("WakeUnlock {0} {1} refCount {2}", tag, wakeLock.IsHeld, tmp);
            }

            // Any exception from Release is logged instead of reaching the timer callback's
            // finally block.
            try
            {
                this.wakeLock.Release();
            }
            catch (System.Exception e)
            {
                log.Error(e);
            }

            log.DebugFormat("--WakeUnlock {0} {1} refCount {2}", tag, wakeLock.IsHeld, tmp);
        }

        public bool IsHeld()
        {
            return this.wakeLock.IsHeld;
        }

        public int Order => 0;

        public System.Threading.Tasks.Task StartAsync() => System.Threading.Tasks.Task.CompletedTask;

        /// <summary>
        /// Cancels the alarms of all timers; the timers stay registered, so StartTimer can start them again.
        /// </summary>
        public void Halt()
        {
            lock (this.timerMap)
            {
                foreach (var timer in this.timerMap.Values)
                {
                    this.alarmService.Cancel(timer.PendingIntent);
                }
            }
        }

        public void Dispose()
        {
            log.DebugFormat("Dispose: Count = {0} refCount {1}", this.timerMap.Count, refCount);
            foreach (var t in this.timerMap.Keys)
            {
                log.DebugFormat("        {0}", t);
            }

            GC.SuppressFinalize(this);
        }

        private readonly AlarmManager alarmService;

        private readonly PowerManager.WakeLock wakeLock;
        private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private int refCount;

        /// <summary>
        /// Maps tag to timer. CreateTimer and RelaseTimer change it only under lock(timerMap).
        /// </summary>
        private readonly IDictionary<string, PowerTimer> timerMap = new Dictionary<string, PowerTimer>(3);
        /// <summary>
        /// Maps tag to the latest unmatched alarm. StartTimer removes an entry when it fires the
        /// timer at once.
        /// </summary>
        private readonly IDictionary<string, PendingTimer> pendingCalls = new Dictionary<string, PendingTimer>(3);

        private readonly object refLocker = new object();

        /// <summary>
        /// Holds one tag's callback, its alarm PendingIntent, and the state that stops overlapping
        /// runs.
        /// </summary>
        private class PowerTimer
        {
            public PowerTimer(M4AAlarmProvider parent, string tag, Action<CancellationToken> timerCallback, SynchronizationContext context, TimeSpan? maxExecutionTime)
            {
                this.parent = parent;
                this.TimerCallback = timerCallback;
                this.Tag = tag;
                this.synchronizationContext = context;
                this.maxExecutionTime = maxExecutionTime;

                var intent = new Intent("pelbevio.mobile.forms.WakeUpAction");
                intent.SetType("vnd.de.pelbevio.mobile.timers/" + tag);
                // The MIME type makes each tag's intent distinct for PendingIntent matching even
                // though every timer uses request code 0. UpdateCurrent reuses a matching
                // PendingIntent and updates it with this intent.
                this.PendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent);
            }

            public PendingIntent PendingIntent { get; private set; }

            private Action<CancellationToken> TimerCallback { get; set; }

            private string Tag { get; set; }

            /// <summary>
            /// Number of further fires skipped while a run is still in progress before a new run is
            /// forced.
            /// </summary>
            private const int MaxSkipTries = 10;

            public void Fire()
            {
                lock (this.locker)
                {
                    // Example: a run starts and sets inProgress to 10. The next ten fires each
                    // skip and count it down to 0, and the eleventh starts a new run even if the
                    // first has not finished.
                    if (inProgress > 0)
                    {
                        parent.log.WarnFormat("Fire {0} skipped other one is in progress. {1}", Tag, inProgress);
                        --inProgress;
                        return;
                    }

                    inProgress = MaxSkipTries;

                    // When a new run is forced, cancelling the previous source signals the earlier
                    // callback through its token.
                    this.tokenSource?.Cancel();
                    this.tokenSource?.Dispose();

                    this.tokenSource = new CancellationTokenSource();
                    // The registration only logs when the token is cancelled. It does not stop the
                    // callback.
                    this.tokenSource.Token.Register(() =>
                    {
                        parent.log.WarnFormat("Fire {0} inProgressCheck {1}", Tag, inProgress);
                    });

                    if (this.maxExecutionTime != null)
                    {
                        // The callback must watch the token itself, because nothing here
                        // interrupts it after maxExecutionTime.
                        this.tokenSource.CancelAfter(this.maxExecutionTime.Value);
                    }
                }

                // Acquired before dispatch so the device stays awake until the finally block in
                // TimerCallWrapper releases it.
                parent.WakeLock(this.Tag);

                if (this.synchronizationContext != null)
                {
                    // With a context the callback is posted to it, otherwise it runs on a task
                    // from Task.Factory.StartNew. Both delegates read tokenSource when they run,
                    // not when they are queued.
                    this.synchronizationContext.Post((state) => TimerCallWrapper(this.tokenSource.Token), null);
                }
                else
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() => TimerCallWrapper(this.tokenSource.Token));
                }
            }

            private void TimerCallWrapper(CancellationToken token)
            {
                parent.log.DebugFormat("TimerCallWrapper {0} {1}", Tag, parent.wakeLock.IsHeld);

                var stopWatch = Stopwatch.StartNew();

                try
                {
                    TimerCallback.Invoke(token);
                }
                finally
                {
                    lock (this.locker)
                    {
                        // Resetting to 0 lets the next Fire start a new run at once. The wake lock
                        // is released even if the callback throws.
                        this.inProgress = 0;
                    }

                    parent.log.DebugFormat("TimerCallWrapper wake lock release {0} exetime {1}", Tag, stopWatch.Elapsed.TotalSeconds);
                    parent.WakeUnlock(Tag);
                }
            }

            private readonly object locker = new object();
            private readonly SynchronizationContext synchronizationContext;
            private readonly M4AAlarmProvider parent;
            private readonly TimeSpan? maxExecutionTime;

            private volatile int inProgress;
            private volatile CancellationTokenSource tokenSource;
        }

        /// <summary>
        /// Holds only the elapsed-realtime millisecond count at which an unmatched alarm arrived.
        /// </summary>
        private class PendingTimer
        {
            internal PendingTimer(long time)
            {
                this.Time = time;
            }

            internal long Time { get; private set; }
        }
    }
}
