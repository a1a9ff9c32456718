/*
 * Builds the service's container by adding three modules and then registering the storage,
 * logging, notification and Android helper types. Each type is registered with SingleInstance, so
 * the container creates at most one of each and shares it. AsImplementedInterfaces makes the types
 * resolvable by their interfaces.
 */
using Autofac;
using Pelbevio.InTouch.Business;
using Pelbevio.InTouch.Common.WcfMobileService;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataStorage;
using Pelbevio.Mobile.Forms.M4A;
using Pelbevio.Mobile.Forms.Service;
using Pelbevio.Mobile.Gps;
using Pelbevio.InTouch.Presentation.M4A.Notifications;

namespace Pelbevio.InTouch.Presentation.IoC
{
    /// <summary>
    /// The service's container: the business, data access and GPS modules, the storage and the Android services
    /// of the libraries.
    /// </summary>
    public class CrossPlatformModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The business, data access and GPS modules bring in their own registrations.
            builder.RegisterModule<InTouchBusinessModule>();
            builder.RegisterModule<InTouchDataAccessModule>();
            builder.RegisterModule<MobileGpsModule>();
            builder.RegisterType<MobileServiceFactory>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<LoggerProvider>().AsImplementedInterfaces().SingleInstance();
            // Database is also registered AsSelf, so it can be resolved by its concrete type as
            // well as its interfaces, with the same single instance.
            builder.RegisterType<Database>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<FileStorage>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<LogfileHandler>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ReportStorageCleaner>().AsImplementedInterfaces().SingleInstance();
            // M4AAlarmProvider is also available by its own type.
            builder.RegisterType<M4AAlarmProvider>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<M4AApplicationInfoProvider>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<M4AApplicationSettingsStore>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<M4ABundleProxy>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<MediaScanner>().AsImplementedInterfaces().SingleInstance();
            // The notification interaction is a single instance, so its local confirmation
            // receiver is registered only once.
            builder.RegisterType<InTouchNotifyInteraction>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PushNotificationManager>().AsImplementedInterfaces().SingleInstance();
        }
    }
}
