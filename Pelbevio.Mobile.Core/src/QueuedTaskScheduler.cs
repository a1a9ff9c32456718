/*
 * Serializes tasks through a lock-guarded queue: QueueTask enqueues and, only when no drain is
 * running, starts one pool work item that runs RunQueued. RunQueued dequeues and executes tasks
 * until the queue is empty, then clears the running flag under the same lock. A task queued at the
 * same moment therefore either joins the current drain or starts a new one.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.Mobile.Core
{
    /// <summary>
    /// Runs its tasks one after another, in the order they were queued, on pool threads (the server calls of
    /// the app share one, so they never overlap).
    /// </summary>
    public class QueuedTaskScheduler : TaskScheduler
    {
        private readonly Queue<Task> queue = new Queue<Task>();
        private bool running;

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            lock (this.queue)
            {
                this.queue.Enqueue(task);
                if (this.running)
                {
                    return;
                }

                this.running = true;
            }

            ThreadPool.UnsafeQueueUserWorkItem(_ => this.RunQueued(), null);
        }

        /// <summary>
        /// Inlining is refused, so a task run synchronously elsewhere still waits its turn in the
        /// queue instead of running beside another.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (this.queue)
            {
                return this.queue.ToArray();
            }
        }

        private void RunQueued()
        {
            while (true)
            {
                Task task;
                lock (this.queue)
                {
                    if (this.queue.Count == 0)
                    {
                        this.running = false;
                        return;
                    }

                    task = this.queue.Dequeue();
                }

                this.TryExecuteTask(task);
            }
        }
    }
}
