// Stand-in for Xamarin.Forms' Android platform services (Forms.Init): the main thread is the Android host's
// main loop, timers run on it, animations finish at once (nothing is drawn), and DisplayAlert /
// DisplayActionSheet wait in PlatformDialogs until a test or person answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for an element type (the platform assembly declares it).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }

    public static class Forms
    {
        private static readonly HttpClient Http = new HttpClient();

        private static readonly System.Reflection.MethodInfo RegisterDependency = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);

        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete; use a local context instead.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            if (Color.Accent.IsDefault)
                Color.SetAccent(Color.FromHex("#FF2196F3"));
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Ticker.SetDefault(new ImmediateTicker());
            // On a device the app's assemblies are all loaded when it calls Init, once a process; here one process
            // may start several apps, so each Init registers the renderers and dependencies of what is loaded now.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            foreach (var dependency in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributesData()).Where(a => a.AttributeType == typeof(DependencyAttribute)))
                RegisterDependency.MakeGenericMethod((Type)dependency.ConstructorArguments[0].Value).Invoke(null, null);
            if (!IsInitialized)
                PlatformDialogs.Subscribe();

            IsInitialized = true;
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            private readonly global::Android.Util.DisplayMetrics metrics;

            public AndroidDeviceInfo(global::Android.Content.Context context) => metrics = context.Resources.DisplayMetrics;

            public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);
            public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            public override double ScalingFactor => metrics.Density;
        }

        /// <summary>No frames are drawn, so the system's animations are off: animations jump to their end.</summary>
        private sealed class ImmediateTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var styles = new ResourceDictionary();
                void Add(string key, double size) => styles[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                Add(Device.Styles.TitleStyleKey, 22);
                Add(Device.Styles.SubtitleStyleKey, 16);
                Add(Device.Styles.BodyStyleKey, 14);
                Add(Device.Styles.CaptionStyleKey, 12);
                Add(Device.Styles.ListItemTextStyleKey, 16);
                Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return styles;
            }
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static Handler Main => new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Main.Post(action);

            public Ticker CreateTicker() => new ImmediateTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Medium => 16,
                NamedSize.Large => 20,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Subtitle => 16,
                NamedSize.Title => 24,
                _ => typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14,
            };

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

            public void OpenUriAction(Uri uri) =>
                global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(global::Android.Content.ActivityFlags.NewTask));

            /// <summary>Nothing is measured without views: an element is its requested size, else 40 x 40 within the constraints.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(40, widthConstraint), view.HeightRequest >= 0 ? view.HeightRequest : Math.Min(40, heightConstraint)));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick()
                {
                    if (callback())
                        Main.PostDelayed(Tick, (long)interval.TotalMilliseconds);
                }

                Main.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication() => global::Android.App.AndroidHost.ResumedActivity?.Finish();
        }

        /// <summary>The app's private files, under the user's local application data.</summary>
        private sealed class IsolatedStorage : IIsolatedStorageFile
        {
            private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), global::Android.App.AndroidHost.PackageName ?? "app");

            private static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The alerts and action sheets that pages show (DisplayAlert, DisplayActionSheet), waiting for an answer as
    /// the user's tap would give it.
    /// </summary>
    public static class PlatformDialogs
    {
        private static readonly List<object> Pending = new List<object>();

        public static event EventHandler Changed;

        public static IReadOnlyList<AlertArguments> Alerts => Snapshot<AlertArguments>();

        public static IReadOnlyList<ActionSheetArguments> ActionSheets => Snapshot<ActionSheetArguments>();

        /// <summary>Taps the alert's accept button (true) or its cancel button (false).</summary>
        public static void Answer(AlertArguments alert, bool accept)
        {
            if (Remove(alert))
                alert.SetResult(accept);
        }

        /// <summary>Taps one of the sheet's buttons, its cancel or its destruction button, by text.</summary>
        public static void Answer(ActionSheetArguments sheet, string button)
        {
            if (Remove(sheet))
                sheet.SetResult(button);
        }

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Pending, Page.AlertSignalName, (page, args) => Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Pending, Page.ActionSheetSignalName, (page, args) => Add(args));
        }

        private static IReadOnlyList<T> Snapshot<T>()
        {
            lock (Pending)
                return Pending.OfType<T>().ToList();
        }

        private static void Add(object dialog)
        {
            lock (Pending)
                Pending.Add(dialog);
            Changed?.Invoke(dialog, EventArgs.Empty);
        }

        private static bool Remove(object dialog)
        {
            bool removed;
            lock (Pending)
                removed = Pending.Remove(dialog);
            Changed?.Invoke(dialog, EventArgs.Empty);
            return removed;
        }
    }
}
