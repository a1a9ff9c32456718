/*
 * Starts a set of startable tasks one after another in ascending Order and halts them in
 * descending Order, so tasks started later are stopped first. If one task fails to start or halt,
 * the failure is logged and the loop moves on to the next task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class ExecutionEngine : IExecutionEngine
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExecutionEngine));
        private readonly IList<IStartableTask> startableTask;
        public ExecutionEngine(IEnumerable<IStartableTask> startableTask)
        {
            // Copied into a list once, so RunAsync and Halt iterate the same task instances even
            // if the injected sequence is lazy.
            this.startableTask = startableTask.ToList();
        }

        public async Task RunAsync()
        {
            foreach (var task in startableTask.OrderBy(t => t.Order))
            {
                log.Trace("++Start Task " + task.GetType().FullName);
                try
                {
                    await task.StartAsync();
                    log.Trace("--Start Task " + task.GetType().FullName);
                }
                catch (Exception e)
                {
                    // Swallowed after logging, so one failing task neither stops the later ones
                    // nor faults RunAsync.
                    log.Error("Start exception " + task.GetType().FullName, e);
                }
            }
        }

        public void Halt()
        {
            log.Debug(nameof(Halt));
            foreach (var task in startableTask.OrderByDescending(t => t.Order))
            {
                log.Trace("++Halt Task " + task.GetType().FullName);
                try
                {
                    task.Halt();
                    log.Trace("--Halt Task " + task.GetType().FullName);
                }
                catch (Exception e)
                {
                    log.Error("Halt exception " + task.GetType().FullName, e);
                }
            }
        }

    }
}
