/*
 * Checks that SoloDependencyProvider runs each startable task once, in ascending Order, and tracks
 * its UI scope. The test module registers three Probe tasks with orders 1000, 0 and 5, which
 * record their order in the module's list when started, and an Engine that starts them sorted.
 * Init and Start are each called twice. The assertion on the first module's list alone requires
 * that the second Init does not replace the first and that the second Start starts nothing again.
 * Reset in finally clears the provider's static state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Xunit;

namespace InTouch.Tests.Common
{
    public class SoloDependencyProviderTests
    {
        private sealed class Probe : StartableTaskBase
        {
            private readonly int order;

            public Probe(int order, List<int> started)
            {
                this.order = order;
                Started = started;
            }

            public List<int> Started { get; }

            public override int Order => order;

            public override Task StartAsync()
            {
                Started.Add(order);
                return Task.CompletedTask;
            }

            public override void Halt()
            {
            }
        }

        // Stands for the app's execution engine: starts the tasks in ascending Order.
        private sealed class Engine : IExecutionEngine
        {
            private readonly IEnumerable<IStartableTask> tasks;

            public Engine(IEnumerable<IStartableTask> tasks) => this.tasks = tasks;

            public async Task RunAsync()
            {
                // OrderBy sorts ascending, so the registration order 1000, 0, 5 runs as 0, 5,
                // 1000.
                foreach (var task in tasks.OrderBy(t => t.Order))
                {
                    await task.StartAsync();
                }
            }

            public void Halt()
            {
            }
        }

        private sealed class TestModule : Module
        {
            /// <summary>
            /// One list is shared by all three Probes of this module, so it records the start order
            /// across them.
            /// </summary>
            public List<int> Started { get; } = new List<int>();

            protected override void Load(ContainerBuilder builder)
            {
                foreach (var order in new[] { 1000, 0, 5 })
                {
                    // The foreach variable is fresh in each iteration, so each lambda captures its
                    // own order; SingleInstance gives one Probe per registration.
                    builder.Register(c => new Probe(order, Started)).As<IStartableTask>().SingleInstance();
                }

                builder.RegisterType<Engine>().As<IExecutionEngine>().SingleInstance();
            }
        }

        [Fact]
        public async Task StartRunsEveryTaskOnceInAscendingOrder()
        {
            var module = new TestModule();
            try
            {
                SoloDependencyProvider.Init(module, new MobileCommonModule());
                SoloDependencyProvider.Init(new TestModule());
                await SoloDependencyProvider.Start();
                await SoloDependencyProvider.Start();
                Assert.Equal(new[] { 0, 5, 1000 }, module.Started);

                var scope = SoloDependencyProvider.BeginUiScope();
                // Scope holds the scope that BeginUiScope returned, and DisposeUiScope sets it
                // back to null.
                Assert.Same(scope, SoloDependencyProvider.Scope);
                SoloDependencyProvider.DisposeUiScope(scope);
                Assert.Null(SoloDependencyProvider.Scope);
            }
            finally
            {
                SoloDependencyProvider.Reset();
            }
        }
    }
}
