using Autofac;

namespace Pelbevio.Mobile.Gps
{
    public class MobileGpsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Each service is a single shared instance, so all consumers see the same GPS listener
            // and its state.
            // Its events are posted in their order to the service's worker thread, where the engine runs (without a
            // context each would run on its own pool thread, and a later state could arrive before an earlier one).
            builder.RegisterType<Gps>().As<Contracts.IGps>().SingleInstance()
                .OnActivated(e => e.Instance.SynchronizationContext = e.Context.ResolveOptional<Contracts.ISynchronizationContextProvider>()?.WorkerSynchronizationContext);
            builder.RegisterType<GeofenceProvider>().As<Contracts.IGeofenceProvider>().SingleInstance();
            builder.RegisterType<ExternalApps>().As<Contracts.IExternalApps>().SingleInstance();
        }
    }
}
