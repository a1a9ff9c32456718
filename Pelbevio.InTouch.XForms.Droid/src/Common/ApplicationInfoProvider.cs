using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Common.Android
{
    /// <summary>
    /// The device and the app's folders: the private files hold the data and a device id made on first use; the
    /// cache holds the logs and the thumbnails.
    /// </summary>
    internal sealed class ApplicationInfoProvider : IDevice, IDeviceFolders
    {
        private static readonly Contracts.Logger.ILog log = LogManager.GetLogger(typeof(ApplicationInfoProvider));
        private string deviceId;

        public ApplicationInfoProvider()
        {
            var context = Application.Context;
            this.PrivateApplicationDir = context.FilesDir.AbsolutePath;
            this.CachedApplicationDir = context.CacheDir.AbsolutePath;
            this.LogDir = Path.Combine(this.CachedApplicationDir, "logs");
            // The thumbnail folder is made by whoever writes the first thumbnail.
            this.ThumbsDir = Path.Combine(this.CachedApplicationDir, "thumbs");
            Directory.CreateDirectory(this.LogDir);
        }

        public string ApplicationVersion => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        /// <summary>
        /// Kept in the private files, so it stays the same for the app's installation.
        /// </summary>
        public string DeviceId => this.deviceId ??= this.LoadDeviceId();

        public string DeviceInfo => $"{Build.Manufacturer}.{Build.Model}.{Build.VERSION.Release}.{(int)Build.VERSION.SdkInt}";

        /// <summary>
        /// Charging state and level from the sticky battery broadcast.
        /// </summary>
        public string DebugPowerInfo
        {
            get
            {
                var battery = Application.Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
                return battery == null
                    ? "PowerInfo unknown"
                    : $"PowerInfo power={battery.GetIntExtra(BatteryManager.ExtraPlugged, 0) != 0} level = {battery.GetIntExtra(BatteryManager.ExtraLevel, -1)}/{battery.GetIntExtra(BatteryManager.ExtraScale, -1)}";
            }
        }

        public string CachedApplicationDir { get; }

        public string PrivateApplicationDir { get; }

        public string LogDir { get; }

        public string ThumbsDir { get; }

        public string PlatformName => "Android";

        private string LoadDeviceId()
        {
            var path = Path.Combine(this.PrivateApplicationDir, "deviceid.txt");
            try
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path).Trim();
                }

                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, id);
                return id;
            }
            catch (IOException e)
            {
                // An id that can't be kept still serves this run.
                log.Error(e);
                return Guid.NewGuid().ToString("N");
            }
        }
    }
}
