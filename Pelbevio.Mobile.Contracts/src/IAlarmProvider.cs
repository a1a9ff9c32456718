/*
 * Named timers and wake locks, each addressed by a string tag; CreateTimer registers the callback,
 * and StartTimer and RelaseTimer later act on that timer through the same tag.
 */
using System;
using System.Threading;

namespace Pelbevio.Mobile.Contracts
{
    public interface IAlarmProvider : IStartableTask
    {
        void CreateTimer(Action<CancellationToken> timerCallback, string tag, SynchronizationContext context, TimeSpan? maxExecutionTime = default);

        void StartTimer(string tag, TimeSpan dueTime, TimeSpan period);

        void RelaseTimer(string tag);

        long ElapsedRealtime();

        void WakeLock(string tag);

        void WakeUnlock(string tag);

        bool IsHeld();
    }
}
