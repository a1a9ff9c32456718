// Stand-in for Xamarin.Essentials' device APIs of its Android build, on the host: battery (the sticky battery
// broadcast), device info, display, flashlight, app info, file system and launcher.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidUri = Android.Net.Uri;

namespace Xamarin.Essentials
{
    public enum BatteryState
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
        NotCharging = 4,
        NotPresent = 5,
    }

    public class BatteryInfoChangedEventArgs : EventArgs
    {
        internal BatteryInfoChangedEventArgs(BatteryState state) => State = state;

        public BatteryState State { get; }
    }

    /// <summary>The battery as the system's battery broadcast tells it.</summary>
    public static class Battery
    {
        private static readonly Receiver BatteryReceiver = new Receiver();
        private static EventHandler<BatteryInfoChangedEventArgs> changed;
        private static Context registeredWith;

        public static BatteryState State => StateOf(Application.Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged)));

        /// <summary>Raised on each battery broadcast while a handler is added.</summary>
        public static event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged
        {
            add
            {
                lock (BatteryReceiver)
                {
                    changed += value;
                    // A new process of the app (the host started again) has a new context to listen in.
                    if (registeredWith != Application.Context)
                    {
                        registeredWith = Application.Context;
                        registeredWith.RegisterReceiver(BatteryReceiver, new IntentFilter(Intent.ActionBatteryChanged));
                    }
                }
            }

            remove
            {
                lock (BatteryReceiver)
                {
                    changed -= value;
                    if (changed == null && registeredWith != null)
                    {
                        if (registeredWith == Application.Context)
                            registeredWith.UnregisterReceiver(BatteryReceiver);
                        registeredWith = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only the status extra is read, so NotPresent is never returned. Xamarin.Essentials
        /// reports NotPresent when the broadcast's present flag is false.
        /// </summary>
        private static BatteryState StateOf(Intent battery) => (BatteryStatus)(battery?.GetIntExtra(BatteryManager.ExtraStatus, -1) ?? -1) switch
        {
            BatteryStatus.Charging => BatteryState.Charging,
            BatteryStatus.Discharging => BatteryState.Discharging,
            BatteryStatus.NotCharging => BatteryState.NotCharging,
            BatteryStatus.Full => BatteryState.Full,
            _ => BatteryState.Unknown,
        };

        private sealed class Receiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent) => changed?.Invoke(null, new BatteryInfoChangedEventArgs(StateOf(intent)));
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name) => this.name = name;

        /// <summary>
        /// Only Android and Unknown exist here, while Xamarin.Essentials also defines iOS, UWP,
        /// macOS, tvOS, watchOS and Tizen, so code comparing against those does not build with this
        /// stub.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>The Android release, e.g. 13.0.</summary>
        public static Version Version => Version.Parse(Build.VERSION.Release.Contains('.') ? Build.VERSION.Release : Build.VERSION.Release + ".0");
    }

    public readonly struct DisplayInfo
    {
        internal DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>In pixels.</summary>
        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    /// <summary>The camera's torch; the host has no light, so only its state is kept.</summary>
    public static class Flashlight
    {
        internal static bool IsOn { get; private set; }

        /// <summary>
        /// Turning the torch on always succeeds here. Xamarin.Essentials throws
        /// FeatureNotSupportedException on a device without a flash, and a permission exception
        /// when camera access is not granted.
        /// </summary>
        public static Task TurnOnAsync()
        {
            IsOn = true;
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            IsOn = false;
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        /// <summary>Opens the system settings' page of this app.</summary>
        public static void ShowSettingsUI() =>
            Application.Context.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, AndroidUri.Parse("package:" + Application.Context.PackageName)).AddFlags(ActivityFlags.NewTask));
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Application.Context.CacheDir.AbsolutePath;
    }

    public static class Launcher
    {
        /// <summary>Views the URI in the app that handles it (a browser, the dialer, ...).</summary>
        public static Task OpenAsync(Uri uri)
        {
            // A null uri fails here with NullReferenceException, whereas Xamarin.Essentials throws
            // ArgumentNullException.
            Application.Context.StartActivity(new Intent(Intent.ActionView, AndroidUri.Parse(uri.OriginalString)).AddFlags(ActivityFlags.NewTask));
            return Task.CompletedTask;
        }
    }
}
