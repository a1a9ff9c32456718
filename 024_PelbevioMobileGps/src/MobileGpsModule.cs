using Autofac;

namespace Pelbevio.Mobile.Gps
{
    public class MobileGpsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Each service is a single shared instance, so all consumers see the same GPS listener
            // and its state.
            builder.RegisterType<Gps>().As<Contracts.IGps>().SingleInstance();
            builder.RegisterType<GeofenceProvider>().As<Contracts.IGeofenceProvider>().SingleInstance();
            builder.RegisterType<ExternalApps>().As<Contracts.IExternalApps>().SingleInstance();
        }
    }
}
