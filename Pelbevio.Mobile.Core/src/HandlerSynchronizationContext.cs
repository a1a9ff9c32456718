using System.Threading;
using Android.OS;

namespace Pelbevio.Mobile.Core
{
    /// <summary>
    /// The synchronization context of a looper thread (the service's worker thread): work posted to it runs
    /// in order on that thread.
    /// </summary>
    public class HandlerSynchronizationContext : SynchronizationContext
    {
        private readonly Handler handler;

        public HandlerSynchronizationContext(Looper looper)
        {
            this.handler = new Handler(looper);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.handler.Post(() => d(state));
        }

        /// <summary>
        /// Runs at once on the looper's own thread; from another thread it waits until the looper has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MyLooper() == this.handler.Looper)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                this.handler.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
