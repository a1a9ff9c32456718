using Autofac;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Forms.Service;

namespace Pelbevio.Mobile.Common.Android
{
    /// <summary>
    /// The Android services of Mobile.Common: device and folders, GPS (over the platform's IPositionListener),
    /// alarms, and the log files, which become the log manager's output.
    /// </summary>
    public sealed class AndroidCommonModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            var applicationInfo = new ApplicationInfoProvider();
            var logFiles = new LogFileProvider(applicationInfo.LogDir);
            logFiles.Attach();

            builder.RegisterInstance(applicationInfo).As<IDevice>().As<IDeviceFolders>();
            builder.RegisterInstance(logFiles).As<ILoggerFactory>().As<ILogProvider>();
            builder.RegisterType<GpsProvider>().As<IGps>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<M4AAlarmProvider>().As<IAlarmProvider>().As<IStartableTask>().SingleInstance();
        }
    }
}
