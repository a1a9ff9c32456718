// Stand-in for the parts of Android's views, widgets, util, net, telephony and media that the M4A app's libraries
// call. There is no screen and no layout resources: an inflated layout is an empty view group. The device log
// (Log) is what logcat reads; the network is the host's (Wi-Fi, connected); there is no SIM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public static partial class Log
    {
        private static readonly List<LogcatStream> Readers = new List<LogcatStream>();

        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));

        private static void ToLogcat(string level, string tag, string msg)
        {
            var line = Encoding.UTF8.GetBytes($"{DateTime.Now:MM-dd HH:mm:ss.fff} {System.Environment.ProcessId,5} {System.Environment.CurrentManagedThreadId,5} {level} {tag}: {msg}\n");
            lock (Readers)
                Readers.ForEach(r => r.Add(line));
        }

        /// <summary>A logcat process: it reads the lines logged from now on until it is destroyed.</summary>
        internal static Java.Lang.Process Logcat()
        {
            var stream = new LogcatStream();
            lock (Readers)
                Readers.Add(stream);
            return new Java.Lang.Process(stream, () =>
            {
                lock (Readers)
                    Readers.Remove(stream);
                stream.Close();
            });
        }

        private sealed class LogcatStream : System.IO.Stream
        {
            private readonly Queue<byte[]> lines = new Queue<byte[]>();
            private byte[] current;
            private int offset;
            private bool closed;

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            internal void Add(byte[] line)
            {
                lock (lines)
                {
                    lines.Enqueue(line);
                    Monitor.PulseAll(lines);
                }
            }

            /// <summary>Blocks until a line is logged; 0 once the process is destroyed.</summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (lines)
                {
                    while (current == null)
                    {
                        if (lines.Count > 0)
                            (current, this.offset) = (lines.Dequeue(), 0);
                        else if (closed)
                            return 0;
                        else
                            Monitor.Wait(lines);
                    }

                    int n = Math.Min(count, current.Length - this.offset);
                    Array.Copy(current, this.offset, buffer, offset, n);
                    this.offset += n;
                    if (this.offset == current.Length)
                        current = null;
                    return n;
                }
            }

            protected override void Dispose(bool disposing)
            {
                lock (lines)
                {
                    closed = true;
                    Monitor.PulseAll(lines);
                }

                base.Dispose(disposing);
            }

            public override void Flush() { }
            public override long Seek(long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public partial class View
    {
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ViewStates Visibility { get; set; }
        public virtual bool Pressed { get; set; }
        public int MeasuredWidth { get; private set; }
        /// <summary>
        /// Fixed at 0 in this stub; Android gives the larger of the view's minimum width and its
        /// background's minimum width.
        /// </summary>
        protected int SuggestedMinimumWidth => 0;
        protected int SuggestedMinimumHeight => 0;

        public event EventHandler Click;

        public void RemoveView(View child) => children.Remove(child);

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>A tap as a user makes it.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>
        /// Takes each spec's size whatever its mode, unlike Android's default measure, which gives
        /// the suggested minimum size for an unspecified spec.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) => (MeasuredWidth, MeasuredHeight) = (measuredWidth, measuredHeight);
    }

    /// <summary>
    /// Inflates the layouts the host loaded (AndroidHost.LoadLayouts): each element becomes the view of its name (the
    /// framework's widgets, or a class by its full name or its Java name: [Register] or the lower-cased namespace) with
    /// its android:id and android:visibility; a &lt;fragment&gt; becomes a container of its id, to which the fragment (by
    /// android:name or class) is added with its android:tag, as Android adds a layout's fragments to the activity;
    /// another layout inflates an empty view group.
    /// </summary>
    public partial class LayoutInflater : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Context context;

        private LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// The root is ignored in this stub and the inflated view itself comes back; Android, given
        /// a root, adds the inflated view to it and returns the root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) =>
            Android.App.AndroidHost.Layouts.TryGetValue(resource, out var layout) ? Create(layout.Root, layout.Ids) : FrameworkLayout(resource) ?? new ViewGroup(context);

        /// <summary>The app's class of a layout's element name.</summary>
        internal static Type AppType(string name) => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => new[] { a.GetType(name) }
                .Concat(a.IsDynamic ? Type.EmptyTypes : a.GetExportedTypes().Where(t => string.Equals(t.GetCustomAttributes(typeof(RegisterAttribute), false).Cast<RegisterAttribute>().FirstOrDefault()?.Name, name, StringComparison.Ordinal)
                    || t.Namespace != null && t.Namespace.ToLowerInvariant() + "." + t.Name == name)))
            .FirstOrDefault(t => t != null);

        private View Create(System.Xml.Linq.XElement element, Type ids)
        {
            var name = element.Name.LocalName;
            var id = (string)element.Attribute(System.Xml.Linq.XName.Get("id", AndroidNs));
            var idValue = id == null ? 0 : IdValue(id, ids);
            if (name == "fragment")
            {
                var fragment = (Android.App.Fragment)Activator.CreateInstance(AppType((string)element.Attribute(System.Xml.Linq.XName.Get("name", AndroidNs)) ?? (string)element.Attribute("class")));
                ((Android.App.Activity)context).FragmentManager.BeginTransaction().Add(idValue, fragment, (string)element.Attribute(System.Xml.Linq.XName.Get("tag", AndroidNs))).Commit();
                return new ViewGroup(context) { Id = idValue };
            }

            var type = name.Contains('.') ? AppType(name)
                : new[] { "Android.Widget.", "Android.Views." }.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            var view = (View)(type?.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, context)
                : type != null ? type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })?.Invoke(new object[] { context, null }) ?? Activator.CreateInstance(type, context, null) : new ViewGroup(context));
            if (id != null)
                view.Id = idValue;
            var visibility = (string)element.Attribute(System.Xml.Linq.XName.Get("visibility", AndroidNs));
            if (visibility != null)
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            ApplySize(view, element);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child, ids));
            view.FinishInflate();
            return view;
        }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class Button
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A toast: shown until cancelled (nothing is drawn).</summary>
    public partial class Toast : Java.Lang.Object
    {
        public Toast(Context context) { }
        protected Toast(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// Stays showing until Cancel in this stub; Android hides a toast by itself once its
        /// duration has passed.
        /// </summary>
        public virtual void Show() => IsShowing = true;
        public virtual void Cancel() => IsShowing = false;
    }

    /// <summary>A list adapter over its items; each item's view is its layout inflated.</summary>
    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        private readonly List<T> items = new List<T>();
        private readonly int resource;

        public ArrayAdapter(Context context, int resource)
        {
            Context = context;
            this.resource = resource;
        }

        public Context Context { get; }
        public int Count => items.Count;

        public event EventHandler DataSetChanged;

        public T GetItem(int position) => items[position];
        Java.Lang.Object IListAdapter.GetItem(int position) => items[position] as Java.Lang.Object ?? new Java.Lang.Boxed<T>(items[position]);
        /// <summary>
        /// Add, AddAll and Clear raise no DataSetChanged here, unlike Android's ArrayAdapter, which
        /// by default notifies after each change; callers must call NotifyDataSetChanged for a list
        /// to rebind.
        /// </summary>
        public void Add(T item) => items.Add(item);
        public void AddAll(ICollection collection) => items.AddRange(collection.Cast<T>());
        public void Clear() => items.Clear();
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Only the recycled or inflated row comes back, with nothing bound into it; Android's
        /// ArrayAdapter also writes the item's string into the row's text view.
        /// </summary>
        public virtual Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent) =>
            convertView ?? Android.Views.LayoutInflater.From(Context).Inflate(resource, parent);

        public virtual Android.Views.View GetDropDownView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent) => GetView(position, convertView, parent);
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public sealed partial class Uri
    {
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) => Type = type;

        public ConnectivityType Type { get; }
        public bool IsConnected => Type == ConnectivityType.Wifi && ConnectivityManager.Instance.Connected;
        public bool IsConnectedOrConnecting => IsConnected;
        public bool IsRoaming => false;

        public override string ToString() => $"[type: {(Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE")}, state: {(IsConnected ? "CONNECTED" : "DISCONNECTED")}, roaming: false]";
    }

    /// <summary>The host's network, as Wi-Fi (connected unless AndroidHost.SetDataConnection took it); no mobile data without a SIM.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        private readonly NetworkInfo[] networks = { new NetworkInfo(ConnectivityType.Wifi), new NetworkInfo(ConnectivityType.Mobile) };

        internal bool Connected { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => Connected ? networks[0] : null;

        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => networks.FirstOrDefault(n => n.Type == networkType);

        public NetworkInfo[] GetAllNetworkInfo() => networks.ToArray();
    }
}

namespace Android.Telephony
{
    public enum DataConnectionStatus { Disconnected = 0 }
    public enum DataActivity { None = 0 }
    public enum NetworkType { Unknown = 0 }
    public enum SimState { Absent = 1 }
    public enum CallState { Idle = 0 }

    /// <summary>A device without a SIM.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        internal static readonly TelephonyManager Instance = new TelephonyManager();

        public DataConnectionStatus DataState => DataConnectionStatus.Disconnected;
        public DataActivity DataActivity => DataActivity.None;
        public string NetworkOperatorName => string.Empty;
        public NetworkType NetworkType => NetworkType.Unknown;
        public SimState SimState => SimState.Absent;
        public CallState CallState => CallState.Idle;
    }
}

namespace Android.Media
{
    /// <summary>The media scanner: a scanned file gets a media store uri, reported to the client on the main thread.</summary>
    public partial class MediaScannerConnection : Java.Lang.Object
    {
        private static int nextId;
        private readonly IMediaScannerConnectionClient client;

        public MediaScannerConnection(Context context, IMediaScannerConnectionClient client) => this.client = client;

        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        public interface IMediaScannerConnectionClient : IOnScanCompletedListener
        {
            void OnMediaScannerConnected();
        }

        public bool IsConnected { get; private set; }

        public void Connect() => new Handler(Looper.MainLooper).Post(() =>
        {
            IsConnected = true;
            client.OnMediaScannerConnected();
        });

        /// <summary>
        /// The mime type is ignored, and every file gets an images uri with the next number even
        /// before Connect has run; Android's scanner takes the uri from the media store entry it
        /// makes for the file.
        /// </summary>
        public void ScanFile(string path, string mimeType)
        {
            var uri = Android.Net.Uri.Parse("content://media/external/images/media/" + Interlocked.Increment(ref nextId));
            new Handler(Looper.MainLooper).Post(() => client.OnScanCompleted(path, uri));
        }
    }
}
