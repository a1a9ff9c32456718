using System;
using System.Threading;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Timers that wake the device, addressed by tag (CreateTimer before StartTimer or RelaseTimer), and a
    /// wake lock paired by tag.
    /// </summary>
    public interface IAlarmProvider
    {
        void CreateTimer(Action<CancellationToken> timerCallback, string tag, SynchronizationContext context = null, TimeSpan? maxExecutionTime = default);

        void StartTimer(string tag, TimeSpan dueTime, TimeSpan period);

        void RelaseTimer(string tag);

        /// <summary>
        /// Monotonic milliseconds, independent of wall-clock changes.
        /// </summary>
        long ElapsedRealtime();

        void WakeLock(string tag);

        void WakeUnlock(string tag);

        bool IsHeld();
    }
}
