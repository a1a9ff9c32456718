/*
 * Registers the GPS, the geofence provider and the mobile service factory with Autofac as single
 * instances, so all consumers share one geofence map and one cached service client.
 */
using Autofac;
using Pelbevio.InTouch.Common.Gps;
using Pelbevio.InTouch.Common.WcfMobileService;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Common
{
    public class InTouchCommonModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Gps.Gps>().As<IGps>().SingleInstance();
            builder.RegisterType<GeofenceProvider>().As<IGeofenceProvider>().SingleInstance();
            builder.RegisterType<MobileServiceFactory>().As<IMobileServiceFactory>().SingleInstance();
        }
    }
}
