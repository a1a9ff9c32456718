// Stand-in for the further parts of Android that the M4A app's screens and views call: shared preferences
// (kept as JSON in the app's data folder), the content resolver (file URIs), framework resources, layout and
// text attributes of views, image views, list and grid views, dialogs' list items, context menus, traffic
// stats and graphics (bitmaps, paints, rectangles). Views keep what they are told; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static partial class Resource
    {
        public static partial class Attribute
        {
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
            public const int TextColorSecondary = 16842808;
        }

        public static partial class Id
        {
            public const int Home = 16908332;
            public const int List = 16908298;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>A preferences file: its values in shared_prefs/name.json of the app's data folder.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string path;

        internal SharedPreferences(string name) => path = System.IO.Path.Combine(Android.App.AndroidHost.AppDirectory("shared_prefs").AbsolutePath, name + ".json");

        /// <summary>
        /// Each read parses the file anew and every value is kept as a string, so a value written
        /// with PutInt can be read with GetString here; Android keeps the type and throws
        /// ClassCastException on such a read.
        /// </summary>
        private Dictionary<string, string> Read() =>
            File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        private string Get(string key) => Read().TryGetValue(key, out var value) ? value : null;

        public bool GetBoolean(string key, bool defValue) => Get(key) is string v ? bool.Parse(v) : defValue;
        public int GetInt(string key, int defValue) => Get(key) is string v ? int.Parse(v) : defValue;
        public string GetString(string key, string defValue) => Get(key) ?? defValue;
        public bool Contains(string key) => Read().ContainsKey(key);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, string> changes = new Dictionary<string, string>();

            internal Editor(SharedPreferences owner) => this.owner = owner;

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value ? "true" : "false");
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value.ToString());
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            /// <summary>Writes the changes (a removed key, null here, goes).</summary>
            public bool Commit()
            {
                var values = owner.Read();
                foreach (var change in changes)
                {
                    if (change.Value == null)
                        values.Remove(change.Key);
                    else
                        values[change.Key] = change.Value;
                }

                File.WriteAllText(owner.path, JsonSerializer.Serialize(values));
                // Always true here, and a failed write throws instead; Android's Commit returns
                // false when the write fails.
                return true;
            }

            /// <summary>Android writes in the background; here at once.</summary>
            public void Apply() => Commit();

            private ISharedPreferencesEditor Put(string key, string value)
            {
                changes[key] = value;
                return this;
            }
        }
    }

    /// <summary>Opens what a URI names: file URIs (and plain paths) are the files on this machine.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>
        /// Only file URIs and plain paths open; a content URI throws FileNotFoundException here,
        /// where Android opens it through its provider.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) =>
            File.OpenRead(uri.Scheme == null || uri.Scheme == "file" ? uri.Path ?? uri.ToString() : throw new Java.IO.FileNotFoundException(uri.ToString()));

        /// <summary>No content provider has rows here.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }

    public partial class Context
    {
        public const string UiModeService = "uimode";

        public ContentResolver ContentResolver => ContentResolver.Instance;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public void StartActivities(Intent[] intents)
        {
            foreach (var intent in intents)
                StartActivity(intent);
        }
    }

    public partial class Intent
    {
        public Intent PutExtra(string name, byte[] value) { Put(b => b.PutByteArray(name, value)); return this; }
        public Intent PutExtra(string name, float value) { Put(b => b.Put(name, value)); return this; }
        public byte[] GetByteArrayExtra(string name) => extras?.GetByteArray(name);
        public float GetFloatExtra(string name, float defaultValue) => extras?.GetFloat(name, defaultValue) ?? defaultValue;
        public IList<string> GetStringArrayListExtra(string name) => extras?.GetStringArrayList(name);
        public void RemoveExtra(string name) => extras?.Remove(name);
    }
}

namespace Android.Content.PM
{
    public partial class PackageManager
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraFront = "android.hardware.camera.front";

        /// <summary>The device features the host offers (a test may change them); by default a back camera.</summary>
        public static ISet<string> SystemFeatures { get; } = new HashSet<string> { FeatureCamera };

        public bool HasSystemFeature(string name) => SystemFeatures.Contains(name);
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Flags]
    public enum UiMode
    {
        Normal = 1,
        TypeCar = 3,
        Car = TypeCar,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    public sealed partial class Configuration
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public UiMode UiMode { get; set; } = UiMode.Normal | UiMode.NightNo;
    }

    public partial class Resources
    {
        /// <summary>Drawables are not bundled with the host: an empty bitmap drawable.</summary>
        public Drawable GetDrawable(int id) => new BitmapDrawable();
        public Color GetColor(int id) => new Color((int)Get(id));
        public string[] GetStringArray(int id) => (string[])Get(id);
    }
}

namespace Android.OS
{
    public partial class Bundle
    {
        public string GetCharSequence(string key) => Get<object>(key, null)?.ToString();
        public float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public IList<string> GetStringArrayList(string key) => Get<IList<string>>(key, null);
    }

    public static partial class Process
    {
        /// <summary>The app's user id; the host runs one app.</summary>
        public static int MyUid() => 10000;
    }
}

namespace Android.Net
{
    /// <summary>No traffic is counted here.</summary>
    public static class TrafficStats
    {
        public static long GetUidTxBytes(int uid) => 0;
        public static long GetUidRxBytes(int uid) => 0;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static class InterfaceConsts
                {
                    public const string DisplayName = "_display_name";
                }
            }
        }
    }
}

namespace Android.Text
{
    public interface IInputFilter
    {
    }

    public sealed class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) => Max = max;

        public int Max { get; }
    }

    public sealed class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) => Text = text;

        public string Text { get; }
    }

    /// <summary>HTML text: kept as its markup (nothing is rendered).</summary>
    public static class Html
    {
        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string source;

            internal Spanned(string source) => this.source = source;

            public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) => new Java.Lang.Object[0];
            /// <summary>
            /// Gives the markup itself; Android's FromHtml result gives the text with its tags
            /// removed.
            /// </summary>
            public override string ToString() => source;
        }

        public static ISpanned FromHtml(string source) => new Spanned(source);
    }
}

namespace Android.Text.Method
{
    public partial class LinkMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        None = 0,
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
        Top = 48,
    }

    public enum FocusSearchDirection
    {
        Down = 130,
    }

    public sealed partial class Window
    {
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
    }

    public partial class LayoutInflater
    {
        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Inflate(resource, root);
            if (attachToRoot)
                root?.AddView(view);
            // Returns the inflated view even when it is attached; Android returns the root in that
            // case.
            return view;
        }
    }

    public sealed partial class MotionEvent
    {
        /// <summary>The batched moves before this one (none here: each move is its own event).</summary>
        public int HistorySize => 0;
        public float GetHistoricalX(int pos) => throw new ArgumentOutOfRangeException(nameof(pos));
        public float GetHistoricalY(int pos) => throw new ArgumentOutOfRangeException(nameof(pos));
    }

    public partial class View
    {
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Height { get; set; }
        public bool Activated { get; set; }
        public int ScrollY { get; private set; }
        public int[] Padding { get; private set; } = new int[4];
        public ViewGroup Parent { get; internal set; }
        public Resources Resources => Context.Resources;

        public void SetPadding(int left, int top, int right, int bottom) => Padding = new[] { left, top, right, bottom };
        /// <summary>
        /// x is dropped, so only the vertical scroll is kept; Android scrolls both ways.
        /// </summary>
        public void ScrollTo(int x, int y) => ScrollY = y;
        public void Invalidate(int l, int t, int r, int b) => Invalidate();

        /// <summary>The next view that takes focus: the host has no layout, so none.</summary>
        public View FocusSearch(FocusSearchDirection direction) => null;

        protected static int[] MergeDrawableStates(int[] baseState, int[] additionalState)
        {
            int i = Array.IndexOf(baseState, 0);
            // The additional states go at the first zero entry, or over the array's last entries
            // when none is zero; Android writes them after the last non-zero entry. With the
            // all-zero array that OnCreateDrawableState gives here, both start at index 0.
            Array.Copy(additionalState, 0, baseState, i < 0 ? baseState.Length - additionalState.Length : i, additionalState.Length);
            return baseState;
        }
    }

    public partial class ViewGroup
    {
        private readonly List<View> added = new List<View>();

        public int ChildCount => Children.Count;

        /// <summary>Adds a child whose parent this group is (AddView keeps the child without a parent).</summary>
        public void AddChild(View child)
        {
            AddView(child);
            added.Add(child);
            child.Parent = this;
        }

        public void RemoveAllViews()
        {
            // Removed children keep their Parent here; Android clears the parent of each view it
            // removes.
            foreach (var child in Children.ToList())
                RemoveView(child);
            added.Clear();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) => (Width, Height) = (width, height);

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}

namespace Android.App
{
    public enum FragmentTransit
    {
        None = 0,
        FragmentOpen = 4097,
    }

    public partial class Application
    {
        public Application() { }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
    }

    public abstract partial class Service
    {
        public Application Application => (Application)Application.Context;
    }

    public partial class Activity
    {
        private readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();

        public Application Application => (Application)Application.Context;
        public Looper MainLooper => Looper.MainLooper;

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public WindowFeatures RequestedFeatures { get; private set; }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            RequestedFeatures |= featureId;
            // Always true, with no check of when it is called; Android throws when the content
            // view was already set.
            return true;
        }

        /// <summary>Shows the dialog of the id, made by OnCreateDialog the first time.</summary>
        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var dialog))
                managedDialogs[id] = dialog = OnCreateDialog(id);
            dialog?.Show();
        }

        /// <summary>The context menu of a view registered for one, as a long press opens it.</summary>
        public void OpenContextMenu(View view)
        {
            var menu = new Menu();
            foreach (var fragment in FragmentManager.Fragments.Where(f => f.ContextMenuViews.Contains(view)))
                fragment.OnCreateContextMenu(menu, view, null);
            OpenedContextMenu = menu;
        }

        /// <summary>The context menu open now; a test or person selects an item of it.</summary>
        public IContextMenu OpenedContextMenu { get; private set; }
    }

    public partial class Fragment
    {
        public string GetString(int resId) => Activity.GetString(resId);

        internal readonly List<View> ContextMenuViews = new List<View>();

        public void RegisterForContextMenu(View view) => ContextMenuViews.Add(view);
        public void UnregisterForContextMenu(View view) => ContextMenuViews.Remove(view);
    }

    public sealed partial class FragmentManager
    {
        private const string FragmentKey = "android:fragment:";

        internal IEnumerable<Fragment> Fragments => added;

        /// <summary>Saves which fragment it is (its tag) in the state.</summary>
        public void PutFragment(Bundle bundle, string key, Fragment fragment) => bundle.PutString(FragmentKey + key, fragment.Tag);

        public Fragment GetFragment(Bundle bundle, string key) => bundle.GetString(FragmentKey + key) is string tag ? FindFragmentByTag(tag) : null;
    }

    public sealed partial class FragmentTransaction
    {
        public FragmentTransit Transition { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction SetTransition(FragmentTransit transit)
        {
            Transition = transit;
            return this;
        }
    }

    public partial class DialogFragment
    {
        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag).Commit();
            transaction.Manager.ExecutePendingTransactions();
            Dialog = OnCreateDialog(null);
            Dialog?.Show();
            // Always 0 here; Android returns what the transaction's commit gives.
            return 0;
        }
    }

    public partial class AlertDialog
    {
        /// <summary>The items the dialog lists (items, single-choice items or an adapter's).</summary>
        public IReadOnlyList<string> Items { get; private set; }

        /// <summary>
        /// No cancel listener runs here; Android's Cancel calls it before dismissing.
        /// </summary>
        public void Cancel() => Dismiss();

        /// <summary>Taps the item at the position as a user would; its handler runs and the dialog closes.</summary>
        public void ClickItem(int position) => AndroidHost.Invoke(() =>
        {
            // The dialog closes for single-choice items too, and before the handler runs; Android
            // keeps a single-choice dialog open on a tap.
            Dismiss();
            itemHandler?.Invoke(this, new DialogClickEventArgs(position));
        });

        private EventHandler<DialogClickEventArgs> itemHandler;

        public partial class Builder
        {
            private IReadOnlyList<string> items;
            private EventHandler<DialogClickEventArgs> itemHandler;

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => List(items, handler);
            /// <summary>
            /// checkedItem is ignored, so no item starts checked here.
            /// </summary>
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => List(items, handler);

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) =>
                List(Enumerable.Range(0, adapter.Count).Select(i => adapter.GetItem(i)?.ToString() ?? adapter.GetView(i, null, null).ShownText()).ToArray(), handler);

            private Builder List(string[] list, EventHandler<DialogClickEventArgs> handler)
            {
                (items, itemHandler) = (list, handler);
                return this;
            }

            internal void ApplyItems(AlertDialog dialog) => (dialog.Items, dialog.itemHandler) = (items, itemHandler);
        }
    }

    public sealed partial class PendingIntent
    {
        /// <summary>
        /// Only the last intent is kept; Android's pending intent starts all of them, the last on
        /// top.
        /// </summary>
        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags) => GetActivity(context, requestCode, intents.Last(), flags);
    }
}

namespace Android.Media
{
    public partial class MediaScannerConnection
    {
        public void Disconnect() => IsConnected = false;

        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            foreach (var path in paths)
            {
                // Nothing is scanned and the MIME types are ignored: each path gets a new content
                // URI from a counter, and its callback runs on a later turn of the main loop.
                var uri = Android.Net.Uri.Parse("content://media/external/images/media/" + System.Threading.Interlocked.Increment(ref nextId));
                new Handler(Looper.MainLooper).Post(() => callback?.OnScanCompleted(path, uri));
            }
        }
    }
}

namespace Android.Webkit
{
    public partial class WebView
    {
        public int ScrollY { get; private set; }

        public void ScrollTo(int x, int y) => ScrollY = y;
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public float TextSize { get; private set; }
        public Android.Text.Method.LinkMovementMethod MovementMethod { get; set; }
        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public string Hint { get; set; }
        public int TextAppearance { get; private set; }
        public int[] CompoundDrawables { get; private set; } = new int[4];

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        /// <summary>The text as a user types it: TextChanged, then AfterTextChanged are raised.</summary>
        public void Type(string text)
        {
            Text = text;
            TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
            // The event carries null rather than the text, as Android's does; a handler finds the
            // new text in Text. No BeforeTextChanged is raised here.
            AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(null));
        }

        /// <summary>
        /// The unit is ignored and the size kept as given; Android converts it to pixels by the
        /// unit.
        /// </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;
        public void SetTextAppearance(Context context, int resId) => TextAppearance = resId;
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => CompoundDrawables = new[] { left, top, right, bottom };
        public Drawable[] GetCompoundDrawables() => CompoundDrawables.Select(id => id == 0 ? null : new Drawable()).ToArray();
    }

    public partial class EditText
    {
        public string Error { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.IInputFilter[] Filters { get; private set; }
        public int SelectionStart { get; private set; }

        public void SetFilters(Android.Text.IInputFilter[] filters) => Filters = filters;
        public void SetSelection(int index) => SelectionStart = index;
    }

    public partial class ImageView
    {
        public enum ScaleType
        {
            Center = 5,
        }

        public Bitmap ImageBitmap { get; private set; }
        public int ImageResource { get; private set; }
        public Drawable ImageDrawable { get; private set; }
        public int ImageAlpha { get; private set; } = 255;
        public int MaxWidth { get; private set; }
        public int MaxHeight { get; private set; }
        public bool AdjustViewBounds { get; private set; }
        public ScaleType Scale { get; private set; }

        /// <summary>
        /// Each setter keeps only its own property; Android replaces the one drawable shown, while
        /// here an earlier image stays in the other properties.
        /// </summary>
        public void SetImageBitmap(Bitmap bm) => ImageBitmap = bm;
        public void SetImageResource(int resId) => ImageResource = resId;
        public void SetImageDrawable(Drawable drawable) => ImageDrawable = drawable;
        public void SetAlpha(int alpha) => ImageAlpha = alpha;
        public void SetMaxWidth(int maxWidth) => MaxWidth = maxWidth;
        public void SetMaxHeight(int maxHeight) => MaxHeight = maxHeight;
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;
    }

    public partial class LinearLayout
    {
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public partial class ListView
    {
        public int Count => HeaderViewsCount + (Adapter?.Count ?? 0) + FooterViewsCount;
    }

    public partial class Spinner
    {
        public Java.Lang.Object SelectedItem => Adapter == null || SelectedItemPosition >= Adapter.Count ? null : Adapter.GetItem(SelectedItemPosition);
    }

    public class AbsListView : AdapterView
    {
        public AbsListView(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context) { }

        public int Value { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool WrapSelectorWheel { get; set; }
    }
}

namespace Android.Graphics
{
    public partial struct Color
    {
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
    }

    public sealed partial class Bitmap
    {
        public Config GetConfig() => Config.Argb8888;
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height) { pixels = (int[])pixels?.Clone() };
        /// <summary>
        /// The new bitmap has the size asked for but none of the source's pixels; Android scales
        /// them into it.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
    }

    public static partial class BitmapFactory
    {
        public static Task<Bitmap> DecodeResourceAsync(Resources res, int id) => Task.FromResult(DecodeResource(res, id));

        /// <summary>There is no image decoder here: null, as for data that does not decode.</summary>
        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.FromResult<Bitmap>(null);
        public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.FromResult<Bitmap>(null);
    }

    public sealed partial class Paint
    {
        public enum Style { Fill = 0, Stroke = 1 }
        public enum Join { Miter = 0, Round = 1 }

        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float TextSize { get; set; }
        public float StrokeWidth { get; set; }
        public Join StrokeJoin { get; set; }
        public bool FakeBoldText { get; set; }
        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;
    }

    public sealed partial class Canvas
    {
        public void DrawText(string text, float x, float y, Paint paint) { }
        public void DrawPath(Path path, Paint paint) => Bitmap?.DrawPath(path, paint.Color, paint.StrokeWidth);
        /// <summary>
        /// Draws nothing here, even on a canvas that has a bitmap, unlike DrawPath.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
    }

    public sealed partial class Rect
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Union(int x, int y)
        {
            (Left, Right) = (Math.Min(Left, x), Math.Max(Right, x));
            (Top, Bottom) = (Math.Min(Top, y), Math.Max(Bottom, y));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// Always null here, as no constructor sets it; Android's gives the bitmap the drawable
        /// holds.
        /// </summary>
        public Bitmap Bitmap { get; }
    }

    /// <summary>A drawable per state set; the states are kept (nothing is drawn).</summary>
    public class StateListDrawable : Drawable
    {
        public List<(int[] StateSet, Drawable Drawable)> States { get; } = new List<(int[], Drawable)>();

        public void AddState(int[] stateSet, Drawable drawable) => States.Add((stateSet, drawable));
    }
}
