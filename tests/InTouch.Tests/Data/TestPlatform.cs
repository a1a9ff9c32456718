/*
 * Each instance gets a fresh temp folder with cache and private subfolders and points
 * INTOUCH_DATA_DIR at it. It also registers itself as every platform service in the container that
 * StartAppAsync builds with the data-access, common and storage modules. Most members are inert:
 * no event is raised, notification and token calls complete at once, and CreateLogger returns
 * null. The alarm members keep real thread-pool timers in a dictionary keyed by tag; CreateTimer
 * adds one, StartTimer arms it and RelaseTimer removes it. SeedSession is static and needs no
 * container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using InTouchServer;
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataStorage;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace InTouch.Tests.Data
{
    /// <summary>
    /// Test doubles of the platform services the Android head registers (folders in a temp folder,
    /// alarms on thread-pool timers), and the app's container built from the 006/008 modules with
    /// them. The same folder is the same installation: Restart halts the app and starts it anew.
    /// </summary>
    internal sealed class TestPlatform : Module, IDevice, IDeviceFolders, IAlarmProvider, IGps, ILogProvider, ILoggerFactory,
        INotificationManager, IPushNotificationManager, ILocalStringProvider, IDisposable
    {
        /// <summary>
        /// Captured before the constructor overwrites the variable, so Dispose can put back the
        /// process's value; null removes the variable again.
        /// </summary>
        private readonly string previousDataDir = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");
        /// <summary>
        /// A concurrent map lets timers be created and released from any thread; each tag keeps its
        /// callback and its Timer.
        /// </summary>
        private readonly ConcurrentDictionary<string, (Action<CancellationToken> Callback, Timer Timer)> timers = new();

        public TestPlatform()
        {
            Folder = Path.Combine(Path.GetTempPath(), "intouch-data-" + Guid.NewGuid().ToString("N"));
            // CreateDirectory also creates missing parents, so Folder itself exists after these
            // calls.
            Directory.CreateDirectory(CachedApplicationDir);
            Directory.CreateDirectory(PrivateApplicationDir);
            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", Folder);
        }

        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;
        public event EventHandler TokenChanged;
        public event EventHandler<ValueEventArgs<IPushMessage>> MessageReceived;

        public string Folder { get; }
        public string CachedApplicationDir => Path.Combine(Folder, "cache");
        public string PrivateApplicationDir => Path.Combine(Folder, "private");
        public string LogDir => Folder;
        public string ThumbsDir => Folder;
        public string PlatformName => "Test";
        public string ApplicationVersion => "1.0";
        public string DeviceId => "test-device";
        public string DeviceInfo => "test";
        public string DebugPowerInfo => string.Empty;
        public IGpsPosition Position => null;
        public GpsState GpsState => GpsState.Off;
        public bool IsEnabled => false;
        public Level Threshold { get; set; }
        public int MaxFileSize { get; set; }
        public string Token { get; set; }

        public int Order => 0;
        public Task StartAsync() => Task.CompletedTask;
        public void Halt() { }
        public void Restart() { }
        public void SetUpdateInterval(TimeSpan updateInterval, string tag) { }
        /// <summary>
        /// Milliseconds since system start, which only grow, stand in for the device's elapsed
        /// realtime.
        /// </summary>
        public long ElapsedRealtime() => Environment.TickCount64;
        public void WakeLock(string tag) { }
        public void WakeUnlock(string tag) { }
        /// <summary>
        /// The wake lock is always reported as held.
        /// </summary>
        public bool IsHeld() => true;
        public Task<IEnumerable<FileInfo>> GetLogListAsync() => Task.FromResult(Enumerable.Empty<FileInfo>());
        public IEnumerable<FileInfo> GetCrashLogList(DateTimeOffset fromDate, DateTimeOffset toDate) => Enumerable.Empty<FileInfo>();
        public ILogger CreateLogger(Type type) => null;
        public Task NotifyAsync(IEnumerable<ITour> tours, IEnumerable<IMessage> messages, int badgeValue) => Task.CompletedTask;
        public void NotifyGeofence(GeofenceActionKind kind) { }
        public void BarcodeNotification(BarcodeNotificationKind kind, string code, ISscc sscc) { }
        public Task NotifyDataConnectionLossAsync(bool showDismiss, DateTime timestamp) => Task.CompletedTask;
        public Task NotifyGpsReceptionLossAsync(bool showDismiss, DateTime timestamp) => Task.CompletedTask;
        public Task<bool> CheckSsccChecklistAsync(ISscc sscc, int ssccStatusNumber) => Task.FromResult(true);
        public Task TryInitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId) => Task.CompletedTask;
        public Task InitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId) => Task.CompletedTask;
        public Task ClearTokenAsync() => Task.CompletedTask;
        /// <summary>
        /// Returns the enum member's name, so every string the app asks for is its StringType name.
        /// </summary>
        public string GetString(StringType stringType) => stringType.ToString();

        public void CreateTimer(Action<CancellationToken> timerCallback, string tag, SynchronizationContext context, TimeSpan? maxExecutionTime = null)
        {
            // A Timer built without due time or period never fires until StartTimer arms it. The
            // context and maximum execution time are ignored, and the callback always receives
            // CancellationToken.None.
            timers[tag] = (timerCallback, new Timer(_ => timerCallback(CancellationToken.None)));
        }

        /// <summary>A zero or endless due time with no period disarms the timer.</summary>
        public void StartTimer(string tag, TimeSpan dueTime, TimeSpan period)
        {
            // Examples: due MaxValue never fires; due 0 with period 0 is disarmed; due -1s with
            // period 5s fires at once and then every 5s; due 2s with period 0 fires once after 2s.
            var disarm = dueTime == TimeSpan.MaxValue || (dueTime <= TimeSpan.Zero && period == TimeSpan.Zero);
            // The indexer throws KeyNotFoundException for a tag that CreateTimer never added or
            // that was already released.
            timers[tag].Timer.Change(disarm ? Timeout.InfiniteTimeSpan : dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime, period == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : period);
        }

        public void RelaseTimer(string tag)
        {
            // TryRemove makes releasing an unknown or already released tag do nothing.
            if (timers.TryRemove(tag, out var timer))
            {
                timer.Timer.Dispose();
            }
        }

        /// <summary>Builds and starts the app's container, as MainActivity does.</summary>
        public Task StartAppAsync()
        {
            // This instance is passed again on every start, so the same object and its timers
            // serve each container.
            SoloDependencyProvider.Init(new InTouchDataAccessModule(), new MobileCommonModule(), new InTouchDataStorageModule(), this);
            return SoloDependencyProvider.Start();
        }

        public Task RestartAppAsync()
        {
            // Only the folder, the environment variable and this instance carry over into the new
            // container.
            SoloDependencyProvider.Reset();
            return StartAppAsync();
        }

        /// <summary>
        /// Resolves from whichever container is current, so after a restart callers get the new
        /// container's services.
        /// </summary>
        public T Resolve<T>() => SoloDependencyProvider.MainScope.Resolve<T>();

        /// <summary>The session of T1/D100 as the server replacement hands it out (from seed.json or the given seed), read as the app reads it.</summary>
        public static IVehicleSession SeedSession(string seedPath = null)
        {
            var state = new ServerState(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), string.Empty);
            // The login yields the session id whose session GetSession then hands out.
            var id = state.Login(new InTouchLoginDto { CompanyId = 4711, CompanyPin = 1234, VehicleLogin = "T1", VehiclePin = 1111, DriverLogin = "D100", SimId = "test-device" });
            // GetSession returns gzip bytes, which are decompressed as a stream and read as JSON
            // without a full copy in memory.
            var zipped = new GZipStream(new MemoryStream(state.GetSession(state.Sessions[id], "http://127.0.0.1/api/v1")), CompressionMode.Decompress);
            using var reader = new JsonTextReader(new StreamReader(zipped));
            // Uses the app's own session deserializer, so the result is shaped as the app reads
            // it.
            return JsonSerializationHelper.DeserializeSession(reader);
        }

        public void Dispose()
        {
            // The container goes first, then the timers, then the variable and the folder.
            SoloDependencyProvider.Reset();
            foreach (var timer in timers.Values)
            {
                timer.Timer.Dispose();
            }

            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", previousDataDir);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
                // A file still written by a background save; the temp folder is left.
            }
        }

        protected override void Load(ContainerBuilder builder)
        {
            // ExternallyOwned keeps the container from calling this object's Dispose when the
            // container is disposed, which would reset the provider and delete the folder the next
            // start needs.
            builder.RegisterInstance(this).As<IDevice, IDeviceFolders, IAlarmProvider>().As<IGps, ILogProvider, ILoggerFactory>()
                .As<INotificationManager, IPushNotificationManager, ILocalStringProvider>().ExternallyOwned();
        }
    }
}
