// Stand-in for Android.OS (bundles, build facts, binders, wake locks, file descriptors) and Android.Provider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    /// <summary>The device's build facts; a test may set them (e.g. Manufacturer to pick a scanner).</summary>
    public static class Build
    {
        public static string Manufacturer { get; set; } = "Google";
        public static string Model { get; set; } = "Android SDK built for x86_64";
        public static string Brand { get; set; } = "google";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release => ((int)SdkInt - 20).ToString();
        }
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(int capacity) { }

        public Bundle(Bundle b) => PutAll(b);

        public bool IsEmpty => values.Count == 0;
        public ICollection<string> KeySet() => values.Keys.ToList();
        public int Size() => values.Count;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public void Remove(string key) => values.Remove(key);

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
                values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;

        private T Get<T>(string key, T defaultValue) => key != null && values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }

    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraPlugged = "plugged";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
    }

    public enum BatteryStatus
    {
        Unknown = 1,
        Charging = 2,
        Discharging = 3,
        NotCharging = 4,
        Full = 5,
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenDim = 6,
        ScreenBright = 10,
        Full = 26,
        AcquireCausesWakeup = 268435456,
        OnAfterRelease = 536870912,
    }

    public class PowerManager : Java.Lang.Object
    {
        internal static readonly PowerManager Instance = new PowerManager();

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        /// <summary>A wake lock with Android's counting: released as often as acquired when reference counted.</summary>
        public sealed class WakeLock : Java.Lang.Object
        {
            private readonly object gate = new object();
            private bool counted = true;
            private int count;

            internal WakeLock(string tag) => Tag = tag;

            public string Tag { get; }

            public bool IsHeld
            {
                get
                {
                    lock (gate)
                        return count > 0;
                }
            }

            public void SetReferenceCounted(bool value) => counted = value;

            public void Acquire()
            {
                lock (gate)
                    count = counted ? count + 1 : 1;
            }

            public void Acquire(long timeout)
            {
                Acquire();
                new Handler(Looper.MainLooper).PostDelayed(Release, timeout);
            }

            public void Release()
            {
                lock (gate)
                {
                    if (counted && count == 0)
                        throw new Java.Lang.RuntimeException("WakeLock under-locked " + Tag);
                    count = counted ? count - 1 : 0;
                }
            }
        }
    }

    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
        WriteOnly = 536870912,
        ReadWrite = 805306368,
    }

    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        private ParcelFileDescriptor(string path) => Path = path;

        internal string Path { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) =>
            mode == ParcelFileMode.ReadOnly && !System.IO.File.Exists(file.Path)
                ? throw new Java.IO.FileNotFoundException(file.Path)
                : new ParcelFileDescriptor(file.Path);
    }
}

namespace Java.IO
{
    public class FileNotFoundException : Java.Lang.Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
