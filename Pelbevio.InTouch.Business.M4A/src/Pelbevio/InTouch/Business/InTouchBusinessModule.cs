/*
 * Registers the execution engine, the log-on process and the geofence manager with Autofac as
 * single instances, so each resolution of one of them shares one object and its event
 * subscriptions.
 */
using Autofac;
using Pelbevio.InTouch.Business.M4A.Processes;

namespace Pelbevio.InTouch.Business
{
    public class InTouchBusinessModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<M4AExecutionEngine>().As<Mobile.Contracts.IExecutionEngine>().SingleInstance();

            builder.RegisterType<M4ALogOnProcess>().As<InTouch.Contracts.Business.IM4ALogOnProcess>().SingleInstance();

            builder.RegisterType<GeofenceManager>().SingleInstance();
        }
    }
}
