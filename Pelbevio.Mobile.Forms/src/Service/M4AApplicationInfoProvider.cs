/*
 * Gathers device, application, network and power details for the rest of the app, mostly as text
 * meant for logs. The constructor fixes the private, cache, log and archive directories and
 * creates them. DeviceId relies on the private directory, where it keeps its id file. Network,
 * power and service point reports are built fresh on each call. One static task factory is handed
 * to every caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Telephony;
using Android.Util;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Core;
using Environment = System.Environment;
using Exception = System.Exception;

namespace Pelbevio.Mobile.Forms.Service
{
    public class M4AApplicationInfoProvider : IApplicationInfoProvider
    {
        private string cacheDir;
        private string deviceId;
        /// <summary>
        /// Static, so every provider instance returns this same factory and therefore the same
        /// scheduler.
        /// </summary>
        private static readonly TaskFactory taskFactory = new TaskFactory(new QueuedTaskScheduler());
        private readonly ILog log = Common.Logger.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Field initializers run before the constructor body, so both system services are fetched
        /// from Application.Context when the provider is created.
        /// </summary>
        private readonly ConnectivityManager connManager =
          (ConnectivityManager)Application.Context
            .GetSystemService(Context.ConnectivityService);

        private readonly TelephonyManager telephonyManager =
          (TelephonyManager)Application.Context
            .GetSystemService(Context.TelephonyService);

        public M4AApplicationInfoProvider()
        {
            // Reading ApplicationVersion here queries the package manager twice, once for the name
            // and once for the code.
            Log.Debug("Pelbevio.Mobile.Forms.Service.M4AApplicationInfoProvider", "ApplicationVersion = {0}", this.ApplicationVersion);

            this.PrivateApplicationDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Uses the external cache directory when Android reports one and otherwise falls back
            // to the internal cache, so the log folders below always sit under a cache directory.
            this.CachedApplicationDir = Application.Context.ExternalCacheDir != null
              ?
              Application.Context.ExternalCacheDir.AbsolutePath
              :
              Application.Context.CacheDir.AbsolutePath;
            this.LogDir = Path.Combine(this.CachedApplicationDir, "logs");
            this.LogArchiveDir = Path.Combine(this.LogDir, "archive");

            // CreateDirectory does nothing for a directory that already exists and creates missing
            // parents, so repeated construction is harmless.
            Directory.CreateDirectory(PrivateApplicationDir);
            Directory.CreateDirectory(CachedApplicationDir);
            Directory.CreateDirectory(LogDir);
            Directory.CreateDirectory(LogArchiveDir);
        }

        /// <summary>
        /// Joins version name and code, for example name "2.3.1" and code 45 give "2.3.1 (45)".
        /// </summary>
        public string ApplicationVersion => $"{Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName} ({Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionCode})";

        public string DeviceId
        {
            get
            {
                // GetDeviceId runs on the first read only; later reads return the cached string
                // for this instance's lifetime.
                return this.deviceId ?? (this.deviceId = this.GetDeviceId());
            }
        }

        /// <summary>
        /// Four build values joined with dots: manufacturer, model, display build and SDK level.
        /// </summary>
        public string DeviceInfo => $"{Build.Manufacturer}.{Build.Model}.{Build.Display}.{Build.VERSION.Sdk}";

        public string CachedApplicationDir { get; }

        public string PrivateApplicationDir { get; }

        public string LogArchiveDir { get; }

        public string LogDir { get; }

        public bool IsWifiConnected
        {
            get
            {
                // A null result, when the device reports no such network type, counts as not
                // connected.
                var wifiInfo = this.connManager.GetNetworkInfo(ConnectivityType.Wifi);
                return wifiInfo != null && wifiInfo.IsConnected;
            }
        }

        public bool IsRoaming
        {
            get
            {
                // True only when mobile network info exists and that network itself reports
                // roaming.
                var mobileInfo = this.connManager.GetNetworkInfo(ConnectivityType.Mobile);
                return mobileInfo != null && mobileInfo.IsRoaming;
            }
        }

        public bool IsConnected
        {
            // ActiveNetworkInfo is read twice, and each read asks the connectivity manager again.
            get { return this.connManager.ActiveNetworkInfo != null && this.connManager.ActiveNetworkInfo.IsConnected; }
        }

        /// <summary>
        /// Builds a text report with the telephony state, a blank line, the active network and then
        /// every known network, one per line.
        /// </summary>
        public string GetNetworkState()
        {
            var stringBuilder = new StringBuilder();
            // Any exception from the telephony reads is replaced by a fixed message, and the rest
            // of the report is still built.
            try
            {
                stringBuilder.AppendFormat("DataState {0} DataActivity {1} NetworkOperatorName {2} NetworkType {3} SimState {4} CallState {5}", this.telephonyManager.DataState, this.telephonyManager.DataActivity, this.telephonyManager.NetworkOperatorName, this.telephonyManager.NetworkType, this.telephonyManager.SimState, this.telephonyManager.CallState);
            }
            catch (Exception)
            {
                stringBuilder.AppendFormat("TelephonyManager permission problem");
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.Append("Active network:");
            var activeNetwork = this.connManager.ActiveNetworkInfo;
            if (activeNetwork != null)
            {
                stringBuilder.Append(activeNetwork);
            }
            else
            {
                stringBuilder.Append("NO ACTIVE NETWORK");
            }

            stringBuilder.AppendLine();

            // OrderByDescending is stable, so networks that are connected or connecting come first
            // and keep their order within each group, e.g. [wifi down, mobile up] becomes [mobile,
            // wifi].
            var networks = this.connManager.GetAllNetworkInfo().OrderByDescending(n => n.IsConnectedOrConnecting ? 1 : 0).ToArray();

            // An empty list gives a single "No network information" line instead.
            if (networks.Any())
            {
                foreach (var network in networks)
                {
                    var networkToString = network.ToString();
                    stringBuilder.Append(networkToString);
                    stringBuilder.AppendLine();
                }
            }
            else
            {
                stringBuilder.Append("No network information");
                stringBuilder.AppendLine();
            }

            return stringBuilder.ToString();
        }

        public string GetPowerInfo()
        {
            // Registering a null receiver for the battery-changed action returns the current
            // sticky broadcast without keeping a registration.
            var batteryStatus = Application.Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
            // A nonzero "plugged" extra means some power source is attached, so any source counts
            // as charging.
            bool isCharging = batteryStatus.GetIntExtra("plugged", 0) != 0;
            // Missing extras read as -1. A level of 45 with scale 100 prints "level = 45/100".
            int level = batteryStatus.GetIntExtra(BatteryManager.ExtraLevel, -1);
            int scale = batteryStatus.GetIntExtra(BatteryManager.ExtraScale, -1);

            return $"PowerInfo power={isCharging} level = {level}/{scale}";
        }

        public TaskFactory GetCommunicationTaskFactory()
        {
            return taskFactory;
        }

        /// <summary>
        /// Reports the global ServicePointManager settings and then the service point for the given
        /// url, and can shorten that point's idle time.
        /// </summary>
        public string GetServicePointInfo(string url, bool clear)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("MaxServicePoints = {0} ", ServicePointManager.MaxServicePoints);
            stringBuilder.AppendFormat("MaxServicePointIdleTime = {0} ", ServicePointManager.MaxServicePointIdleTime);
            stringBuilder.AppendFormat("UseNagleAlgorithm = {0} ", ServicePointManager.UseNagleAlgorithm);
            stringBuilder.AppendFormat("Expect100Continue = {0} ", ServicePointManager.Expect100Continue);
            stringBuilder.AppendFormat("CheckCertificateRevocationList = {0} ", ServicePointManager.CheckCertificateRevocationList);
            stringBuilder.AppendFormat("DefaultConnectionLimit = {0} ", ServicePointManager.DefaultConnectionLimit);
            stringBuilder.AppendFormat("DefaultPersistentConnectionLimit = {0} ", ServicePointManager.DefaultPersistentConnectionLimit);
            stringBuilder.AppendLine();

            // FindServicePoint returns the point for this address, creating one if needed, and a
            // malformed url throws here.
            var servicePoint = ServicePointManager.FindServicePoint(new System.Uri(url));
            stringBuilder.AppendFormat("Address = {0} ", servicePoint.Address);
            stringBuilder.AppendFormat($" IdleSince = {servicePoint.IdleSince}");
            stringBuilder.AppendFormat($" MaxIdleTime = {servicePoint.MaxIdleTime}");
            stringBuilder.AppendFormat($" ConnectionName = " + servicePoint.ConnectionName);
            stringBuilder.AppendFormat($" ConnectionLimit = {servicePoint.ConnectionLimit}");
            stringBuilder.AppendFormat($" CurrentConnections = {servicePoint.CurrentConnections}");
            stringBuilder.AppendLine();

            if (servicePoint.Certificate == null)
            {
                stringBuilder.AppendFormat($" Certificate = (null)");
            }
            else
            {
                stringBuilder.AppendFormat($" Certificate = {servicePoint.Certificate}");
            }

            if (servicePoint.ClientCertificate == null)
            {
                stringBuilder.AppendFormat($" ClientCertificate = (null)");
            }
            else
            {
                stringBuilder.AppendFormat($" ClientCertificate = {servicePoint.ClientCertificate}");
            }

            stringBuilder.AppendFormat($" ProtocolVersion = {servicePoint.ProtocolVersion}");
            stringBuilder.AppendFormat($" SupportsPipelining = " + servicePoint.SupportsPipelining);
            stringBuilder.AppendFormat($" UseNagleAlgorithm = " + servicePoint.UseNagleAlgorithm);
            stringBuilder.AppendFormat($" Expect 100-continue = " + servicePoint.Expect100Continue);
            stringBuilder.AppendLine();

            // The report above is already built, so it shows the MaxIdleTime from before this
            // change.
            if (clear)
            {
                if (servicePoint.CurrentConnections > 0)
                {
                    // With open connections, idle ones on this point are closed after 10000 ms,
                    // i.e. ten seconds.
                    servicePoint.MaxIdleTime = 10000;
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads the id from deviceid.txt in the private directory, or creates and stores a new
        /// one.
        /// </summary>
        private string GetDeviceId()
        {
            string deviceIdPath = Path.Combine(this.PrivateApplicationDir, "deviceid.txt");
            if (File.Exists(deviceIdPath))
            {
                try
                {
                    // The file text is returned as it stands, so a trailing newline in the file
                    // becomes part of the id.
                    return File.ReadAllText(deviceIdPath);
                }
                catch (Exception)
                {
                    try
                    {
                        File.Delete(deviceIdPath);
                        if (!File.Exists(deviceIdPath))
                        {
                            // The file no longer exists, so this call goes straight to creating
                            // and writing a new id, which ends the recursion.
                            return this.GetDeviceId();
                        }
                    }
                    catch (Exception e)
                    {
                        this.log.Error(e);
                    }

                    // Reached when the delete throws or the file remains. The random id is not
                    // saved, so another provider instance will get a different one.
                    return Guid.NewGuid().ToString("N");
                }
            }

            // Format "N" gives 32 hex digits without hyphens.
            var deviceIdStr = Guid.NewGuid().ToString("N");
            try
            {
                File.WriteAllText(deviceIdPath, deviceIdStr);
            }
            catch (Exception e)
            {
                this.log.Error(e);
                try
                {
                    File.Delete(deviceIdPath);

                    if (!File.Exists(deviceIdPath))
                    {
                        // If the write fails, the partial file is removed and the new id is
                        // returned for this call only.
                        return deviceIdStr;
                    }
                }
                catch (Exception e1)
                {
                    this.log.Error(e1);
                }
            }

            // Reached after a successful write, or when the failed write could not be cleaned up.
            return deviceIdStr;
        }
    }
}
