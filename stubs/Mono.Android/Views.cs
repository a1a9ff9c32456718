// Stand-in for Android's views, widgets, text, web view, graphics, media, util and net parts that the app
// calls. There is no screen: views keep their state (text, flags, listeners) and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android
{
    public static partial class Resource
    {
        public static partial class Attribute
        {
            public const int SelectableItemBackground = 16843534;
        }

        public static partial class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Android.Net
{
    public sealed partial class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string text;

        private Uri(string text) => this.text = text;

        public string Scheme => Part(u => u.Scheme, text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null);
        public string Host => Part(u => u.Host, null);
        public string Path => Part(u => System.Uri.UnescapeDataString(u.AbsolutePath), null);

        public static Uri Parse(string uriString) => new Uri(uriString);

        private string Part(Func<System.Uri, string> part, string fallback) =>
            System.Uri.TryCreate(text, UriKind.Absolute, out var uri) ? part(uri) : fallback;

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}

namespace Android.Util
{
    public static partial class Log
    {
        private static int Write(string level, string tag, string msg)
        {
            System.Diagnostics.Trace.WriteLine($"{level}/{tag}: {msg}");
            ToLogcat(level, tag, msg);
            // Android's Log methods return the number of bytes written; this stub always returns 0
            // after writing the line to the trace and to ToLogcat.
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    /// <summary>The display; a test may set its size and density.</summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A real device fills these from its screen; here they start at a fixed 1080 by 1920
        /// pixels at density 3, which a test may overwrite.
        /// </summary>
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public sealed class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
    }
}

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 8,
        NotTouchable = 16,
        KeepScreenOn = 128,
        LayoutInScreen = 256,
        LayoutNoLimits = 512,
        Fullscreen = 1024,
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = int.MinValue,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    public enum LayoutInDisplayCutoutMode
    {
        Default = 0,
        ShortEdges = 1,
        Never = 2,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 16,
        AdjustPan = 32,
        StateVisible = 4,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = int.MinValue,
    }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        private readonly float x;
        private readonly float y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public partial class View : Java.Lang.Object
    {
        private readonly List<View> children = new List<View>();
        private bool focused;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public int Width { get; set; }
        public int MeasuredHeight { get; private set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public int BackgroundColor { get; private set; }
        public IBinder WindowToken { get; } = new Binder();

        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public void AddView(View child) => children.Add(child);

        public View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children)
            {
                if (child.FindViewById(id) is View found)
                    return found;
            }

            return null;
        }

        public View FindFocus()
        {
            if (focused)
                return this;
            foreach (var child in children)
            {
                if (child.FindFocus() is View found)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// On Android, focus moves from the previously focused view and requestFocus can return
        /// false for a view that can't take focus. Here the flag is only set and true is returned,
        /// so other views stay focused, and FindFocus returns the first focused view in tree order.
        /// </summary>
        public bool RequestFocus() => focused = true;

        public void ClearFocus()
        {
            focused = false;
            children.ForEach(c => c.ClearFocus());
        }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
        public void SetBackgroundResource(int resid) { }
        public void Invalidate() { }
        public void PostInvalidate() { }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>A long press as a user makes it.</summary>
        public void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs(true));

        /// <summary>A touch as a user makes it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }

        public sealed class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;
            public bool Handled { get; set; }
        }

        public sealed class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public partial class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }

    public sealed partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    public interface IWindowInsetsController
    {
    }

    /// <summary>An activity's window: its flags and settings are kept, nothing is drawn.</summary>
    public sealed partial class Window : Java.Lang.Object
    {
        private sealed class InsetsControllerImpl : Java.Lang.Object, IWindowInsetsController
        {
        }

        public Window() => DecorView.AddView(new ViewGroup(null) { Id = Android.Resource.Id.Content });

        public View DecorView { get; } = new ViewGroup(null);
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public IWindowInsetsController InsetsController { get; } = new InsetsControllerImpl();
        public int StatusBarColor { get; private set; }
        public bool DecorFitsSystemWindows { get; private set; } = true;

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) => DecorFitsSystemWindows = decorFitsSystemWindows;
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
    }

    public sealed class Display : Java.Lang.Object
    {
        /// <summary>The screen's rotation; a test may turn the device.</summary>
        public SurfaceOrientation Rotation { get; set; }
    }

    public partial interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed partial class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeMaskAction = 255,
        ImeFlagNoExtractUi = 268435456,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    /// <summary>The soft keyboard: shown or hidden, nothing more.</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        public bool IsKeyboardShown { get; set; }

        /// <summary>
        /// Android only hides the keyboard when the token belongs to the window being served. This
        /// stub ignores both the token and the flags, and reports whether IsKeyboardShown was set
        /// before clearing it.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
    }

    public interface ISpannable : ISpanned
    {
    }
}

namespace Android.Text.Style
{
    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url) => URL = url;
        public string URL { get; }
    }
}

namespace Android.Text.Method
{
    public abstract class NumberKeyListener : Java.Lang.Object
    {
        /// <summary>The characters the keyboard lets through.</summary>
        public abstract string Accepted { get; }
    }

    public sealed class DigitsKeyListener : NumberKeyListener
    {
        private DigitsKeyListener(string accepted) => Accepted = accepted;

        public override string Accepted { get; }

        /// <summary>
        /// Android's two-argument form accepts a '.' as the decimal point. This stub instead uses
        /// the default locale's separator, so it matches the locale-aware overload.
        /// </summary>
        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => GetInstance(Java.Util.Locale.Default, sign, @decimal);

        public static DigitsKeyListener GetInstance(Java.Util.Locale locale, bool sign, bool @decimal)
        {
            var culture = new System.Globalization.CultureInfo(locale.ToString().Replace('_', '-'));
            return new DigitsKeyListener("0123456789" + (sign ? "-+" : string.Empty) + (@decimal ? culture.NumberFormat.NumberDecimalSeparator : string.Empty));
        }
    }

    public partial class LinkMovementMethod : Java.Lang.Object
    {
        /// <summary>
        /// Android's LinkMovementMethod handles taps on links and returns true for them; this stub
        /// never handles a touch.
        /// </summary>
        public virtual bool OnTouchEvent(Android.Widget.TextView widget, ISpannable buffer, Android.Views.MotionEvent e) => false;
    }
}

namespace Android.Widget
{
    public partial class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public Java.Lang.ICharSequence TextFormatted { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int MaxWidth { get; private set; }
        /// <summary>
        /// Counts the lines split by '\n', with no wrapping at MaxWidth. Android's LineCount comes
        /// from the layout, so it counts wrapped lines and is 0 before layout.
        /// </summary>
        public int LineCount => string.IsNullOrEmpty(Text) ? 0 : Text.Split('\n').Length;
        public Android.Text.Method.NumberKeyListener KeyListener { get; set; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetMaxWidth(int maxPixels) => MaxWidth = maxPixels;
        /// <summary>
        /// Always gives offset 0, whatever the point. Android maps the point to the character under
        /// it.
        /// </summary>
        public int GetOffsetForPosition(float x, float y) => 0;

        /// <summary>The keyboard's action key as a user presses it.</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            var args = new EditorActionEventArgs(true, actionCode);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        public sealed class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class SeekBar : Android.Views.View
    {
        public SeekBar(Context context) : base(context) { }

        public Android.Graphics.Drawables.Drawable Thumb { get; private set; }

        public void SetThumb(Android.Graphics.Drawables.Drawable thumb) => Thumb = thumb;
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>A web view that keeps what it is told to load and the objects bridged to scripts; of pages only the app's PDF viewer (PdfViewerPage) and form pages from files (FormPage, M4AWebView.cs) run.</summary>
    public partial class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }
        public WebViewClient WebViewClient { get; private set; }
        public IDictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => JavascriptInterfaces[name] = obj;
        public void RemoveJavascriptInterface(string name) => JavascriptInterfaces.Remove(name);
        public PdfViewerPage Page { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Page = url.EndsWith("/pdfjs/web/viewer.html", StringComparison.Ordinal) ? new PdfViewerPage(this) : null;
            OpenForm(url);
            Android.App.AndroidHost.Post(() => WebViewClient?.OnPageFinished(this, url));
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            // Android runs the script asynchronously and calls back on the UI thread with a JSON
            // string, which is "null" for no value. This stub calls back at once on the caller's
            // thread, and an unhandled script gives a null reference.
            var result = Page?.Evaluate(script) ?? Form?.Evaluate(script);
            resultCallback?.OnReceiveValue(result);
        }
    }

    public sealed class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Android's map knows far more extensions; any extension not in this table gives null
        /// here.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif",
            ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["xml"] = "text/xml", ["csv"] = "text/comma-separated-values",
            ["zip"] = "application/zip", ["doc"] = "application/msword", ["xls"] = "application/vnd.ms-excel",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["mp4"] = "video/mp4", ["aac"] = "audio/aac", ["m4a"] = "audio/mp4", ["mp3"] = "audio/mpeg", ["wav"] = "audio/x-wav",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => Types.TryGetValue(extension, out var type) ? type : null;
    }
}

namespace Android.Graphics
{
    public partial struct Color
    {
        public Color(int argb) => Argb = argb;

        public int Argb { get; }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color.Argb;

        public override string ToString() => "#" + Argb.ToString("X8");
    }

    public enum BlendMode
    {
        SrcOver = 3,
        SrcAtop = 9,
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            Clear = 0,
            SrcOver = 3,
            SrcIn = 5,
            SrcAtop = 9,
            Multiply = 13,
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public sealed class BlendModeColorFilter : ColorFilter
    {
        public BlendModeColorFilter(int color, BlendMode mode)
        {
            Color = color;
            Mode = mode;
        }

        public int Color { get; }
        public BlendMode Mode { get; }
    }

    public sealed partial class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        /// <summary>The pixels written as an image of the format (M4AForms.cs).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) => Encode(format, quality, stream);

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
            Webp = 2,
        }
    }

    /// <summary>Resource images are not bundled with the host: decoding gives null, as for an undecodable resource.</summary>
    public static partial class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => null;
    }

    public sealed partial class Paint : Java.Lang.Object
    {
    }

    public sealed partial class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public void DrawColor(Color color) { }

        public void DrawColor(Color color, PorterDuff.Mode mode) { }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
    }

    public sealed partial class Rect : Java.Lang.Object
    {
    }

    public sealed class Matrix : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new BlendModeColorFilter(color, (BlendMode)(int)mode);
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shapes.Shape shape) => Shape = shape;

        public Shapes.Shape Shape { get; }
        public int IntrinsicWidth { get; private set; }
        public int IntrinsicHeight { get; private set; }

        public void SetIntrinsicWidth(int width) => IntrinsicWidth = width;
        public void SetIntrinsicHeight(int height) => IntrinsicHeight = height;
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class OvalShape : Shape
    {
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    /// <summary>No PDF rasteriser is on this host: opening a document fails as for one Android can't read.</summary>
    public sealed class PdfRenderer : Java.Lang.Object
    {
        public PdfRenderer(ParcelFileDescriptor input) => throw new Java.IO.IOException("No PDF renderer on this host: " + input.Path);

        public Page OpenPage(int index) => null;

        public sealed class Page : Java.Lang.Object
        {
            public int Width { get; }
            public int Height { get; }

            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) { }
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }
}

namespace Android.Media
{
    public enum AudioSource { Default = 0, Mic = 1 }
    public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2 }
    public enum AudioEncoder { Default = 0, AmrNb = 1, Aac = 3 }
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, Alarm = 4, Notification = 5 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
    }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes attributes = new AudioAttributes();
            public Builder SetContentType(AudioContentType contentType) { attributes.ContentType = contentType; return this; }
            public Builder SetUsage(AudioUsageKind usage) { attributes.Usage = usage; return this; }
            public AudioAttributes Build() => attributes;
        }
    }

    /// <summary>
    /// A recorder with no microphone behind it: it records silence, written on Stop as AAC-LC ADTS frames (44.1 kHz
    /// mono, about 43 a second) of empty payload.
    /// </summary>
    public class MediaRecorder : Java.Lang.Object
    {
        private static readonly byte[] SilentFrame = { 0xFF, 0xF1, 0x50, 0x40, 0x01, 0x7F, 0xFC, 0, 0, 0, 0 };
        private string outputFile;
        private bool started;
        private DateTime startedAt;

        public void SetAudioSource(AudioSource audioSource) { }
        public void SetOutputFormat(OutputFormat outputFormat) { }
        public void SetAudioEncoder(AudioEncoder audioEncoder) { }
        public void SetOutputFile(string path) => outputFile = path;

        public void Prepare() => File.Create(outputFile ?? throw new Java.Lang.IllegalStateException("No output file")).Dispose();

        public void Start()
        {
            started = true;
            startedAt = DateTime.UtcNow;
        }

        public void Stop()
        {
            if (!started)
                throw new Java.Lang.IllegalStateException("stop called in an invalid state");
            started = false;
            // A real recorder keeps the whole take. This stub writes 43 frames per elapsed second,
            // at least 1 and at most 2580, which is about a minute: 2.5 s gives 107 frames, and
            // five minutes is still cut to 2580.
            var frames = Math.Clamp((int)((DateTime.UtcNow - startedAt).TotalSeconds * 43), 1, 43 * 60);
            using var file = File.OpenWrite(outputFile);
            for (var i = 0; i < frames; i++)
                file.Write(SilentFrame);
        }

        public void Release() => started = false;
    }
}
