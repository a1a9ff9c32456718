/*
 * Registers the data-access services with an Autofac container so the rest of the app can resolve
 * them by interface, and sometimes by concrete type. Most types are registered with
 * SingleInstance, so each resolves to one shared instance per container, and that instance is
 * shared by every service it is exposed as. Many types are also exposed as IStartableTask; Autofac
 * collects these, so resolving an enumerable of IStartableTask returns one instance of each such
 * type. NotificationEngine, LogfileHandler and PushNotificationConfigurator are exposed only as
 * IStartableTask, so they are reachable only through that collection.
 */
using Autofac;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.BarcodeScanner;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.DataAccess.Processes;
using Pelbevio.InTouch.DataAccess.RestMobileService;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataAccess
{
    public sealed class InTouchDataAccessModule : Module
    {
        /// <summary>
        /// Override to add registrations to the container.
        /// </summary>
        /// <remarks>
        /// Note that the ContainerBuilder parameter is unique to this module.
        /// </remarks>
        /// <param name="builder">The builder through which components can be registered.</param>
        protected override void Load(ContainerBuilder builder)
        {
            // Because the same registration backs both INetworkState and IStartableTask, a
            // consumer of either interface gets the same singleton.
            builder.RegisterType<NetworkState>().As<INetworkState>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<TourDataRepository>().As<ITourDataRepository>().SingleInstance();
            // DataRepository serves three services from one instance, so changes made through
            // IDataRepository and notifications through IDataRepositoryChangeTrigger act on the
            // same object.
            builder.RegisterType<DataRepository>().As<IDataRepository>().As<IDataRepositoryChangeTrigger>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<DataSynchronization>().As<IDataSynchronization>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<DataSynchronizer>().As<IDataSynchronizer>().As<IStartableTask>().SingleInstance();
            // Exposed as its own concrete type rather than an interface, so consumers must depend
            // on the class itself.
            builder.RegisterType<GenericStatusSynchronizer>().As<GenericStatusSynchronizer>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<DataDownloader>().As<DataDownloader>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<FileSynchronizer>().As<FileSynchronizer>().SingleInstance();
            builder.RegisterType<CloudFileStorage>().As<CloudFileStorage>().SingleInstance();
            builder.RegisterType<MessageDataRepository>().As<IMessageDataRepository>().SingleInstance();
            builder.RegisterType<CheckListHelper>().As<ICheckListHelper>().SingleInstance();
            builder.RegisterType<DrivingStatus>().As<IDrivingStatus>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<DataAccessContext>().As<IDataAccessContext>().SingleInstance();
            builder.RegisterType<ExecutionEngine>().As<IExecutionEngine>().SingleInstance();
            builder.RegisterType<LogOnProcess>().As<ILogOnProcess>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<LogOnDataStorage>().As<ILogOnDataStorage>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<CommunicationService>().As<ICommunicationService>().SingleInstance();
            builder.RegisterType<LogOnCommunicationService>().As<ILogOnCommunicationService>().SingleInstance();
            builder.RegisterType<RestMobileServiceFactory>().As<IMobileServiceFactory>().SingleInstance();
            builder.RegisterType<GeofenceManager>().As<GeofenceManager>().As<IStartableTask>().SingleInstance();
            // With no other service listed, this type can only be obtained by enumerating the
            // IStartableTask registrations.
            builder.RegisterType<NotificationEngine>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<GpsCollector>().As<IGpsCollector>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<LogfileHandler>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<CrashManagerListener>().As<ICrashManagerListener>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<PushNotificationConfigurator>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<BarcodeCollector>().As<IStartableTask>().As<IAppStateAwareTask>().As<IBarcodeCollector>().SingleInstance();
            // The namespace qualifier selects the ConfigurationProvider in the Communication
            // namespace.
            builder.RegisterType<Communication.ConfigurationProvider>().As<IConfigurationProvider>().SingleInstance();
            // Unlike its neighbours this has no SingleInstance, so Autofac's default applies and
            // each resolution creates a new StationStatusHelper.
            builder.RegisterType<StationStatusHelper>().As<IStationStatusHelper>();
            // One CameraScanner instance answers both IBarcodeScanner and ICameraScanner.
            builder.RegisterType<CameraScanner>().As<IBarcodeScanner>().As<ICameraScanner>().SingleInstance();
            builder.RegisterType<BarcodeScannerManager>().As<IBarcodeScannerManager>().As<IStartableTask>().SingleInstance();
        }
    }
}
