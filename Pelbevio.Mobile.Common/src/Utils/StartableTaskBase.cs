using System.Threading.Tasks;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// Base of the background tasks that the execution engine starts in ascending Order.
    /// </summary>
    public abstract class StartableTaskBase : IStartableTask
    {
        /// <summary>
        /// 0 unless a task must start after the others (the data repository starts at 1000, once
        /// the tasks that listen to its first refresh are started).
        /// </summary>
        public virtual int Order => 0;

        public abstract Task StartAsync();

        public abstract void Halt();
    }
}
