// Stand-in for the parts of Android the M4A app's own screens call beyond those of its libraries: manifest
// attributes, the activity's and application's further lifecycle calls (post-resume, saved state, memory,
// recreation), notification and dialog builders, managed queries (none has rows here), text change events,
// paint flags and paths. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public static partial class AndroidHost
    {
        /// <summary>The app's menus by id, with its Resource class (its Id and String classes).</summary>
        internal static readonly Dictionary<int, (System.Xml.Linq.XElement Root, Type Resources)> Menus = new Dictionary<int, (System.Xml.Linq.XElement, Type)>();

        /// <summary>The resumed activity's options menu (the action bar and its overflow), as the app last built it.</summary>
        public static Menu OptionsMenu => Invoke(() => ResumedActivity?.OptionsMenu);

        /// <summary>Loads the app's menu XML files: each gets the id its name has in the Resource class's Menu class.</summary>
        public static void LoadMenus(Type resourceClass, string menuDirectory)
        {
            foreach (var file in System.IO.Directory.GetFiles(menuDirectory, "*.xml"))
            {
                var field = resourceClass.GetNestedType("Menu")?.GetField(System.IO.Path.GetFileNameWithoutExtension(file));
                if (field != null)
                    Menus[(int)field.GetValue(null)] = (System.Xml.Linq.XDocument.Load(file).Root, resourceClass);
            }
        }

        /// <summary>A tap on the options menu's item of the id, or on the action bar's Up (android.R.id.home) where it is shown,
        /// as a user makes it: the activity, then its fragments handle it.</summary>
        public static bool SelectOptionsItem(int id) => Invoke(() =>
        {
            var activity = ResumedActivity;
            var item = id == Android.Resource.Id.Home && activity?.ActionBar.DisplayHomeAsUp == true ? new Menu().Add(0, id, 0, null) : activity?.OptionsMenu?.FindItem(id);
            if (item == null || !item.IsVisible)
                throw new InvalidOperationException($"The options menu shows no item {id}.");
            return activity.OnOptionsItemSelected(item) || activity.FragmentManager.Fragments.Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));
        });

        /// <summary>The app's compiled layouts by id, with the Id class of their view ids.</summary>
        internal static readonly Dictionary<int, (System.Xml.Linq.XElement Root, Type Ids)> Layouts = new Dictionary<int, (System.Xml.Linq.XElement, Type)>();

        /// <summary>Compiles the app's layouts as aapt would: each layout XML file of the directory gets the id that the
        /// app's Resource class declares (its nested Layout class); view ids are those of its Id class.</summary>
        public static void LoadLayouts(Type resourceClass, string layoutDirectory)
        {
            foreach (var file in System.IO.Directory.GetFiles(layoutDirectory, "*.xml"))
            {
                var field = resourceClass.GetNestedType("Layout")?.GetField(System.IO.Path.GetFileNameWithoutExtension(file));
                if (field != null)
                    Layouts[(int)field.GetValue(null)] = (System.Xml.Linq.XDocument.Load(file).Root, resourceClass.GetNestedType("Id"));
            }
        }
    }

    public sealed partial class ActivityAttribute
    {
        public SoftInput WindowSoftInputMode { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
    }

    public partial class Application
    {
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
    }

    public partial class Activity
    {
        /// <summary>Called after each OnResume.</summary>
        protected virtual void OnPostResume() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual Dialog OnCreateDialog(int id) => null;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnContextMenuClosed(IMenu menu) { }

        public ActionBar ActionBar { get; } = new ActionBar();
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public int ThemeResId { get; private set; }

        /// <summary>The layout becomes the window's content (layouts inflate empty here).</summary>
        public void SetContentView(int layoutResID) => Window.DecorView.AddView(LayoutInflater.Inflate(layoutResID, null));
        public void SetTheme(int resid) => ThemeResId = resid;
        public void SetTitle(int titleId) => Title = GetString(titleId);
        internal Menu OptionsMenu { get; private set; }

        /// <summary>The options menu is built anew on a later turn of the main loop (as after each resume).</summary>
        public void InvalidateOptionsMenu() => new Handler(Looper.MainLooper).Post(BuildOptionsMenu);

        /// <summary>The menu of the fragments that have one (OnCreateOptionsMenu, then OnPrepareOptionsMenu), while resumed;
        /// the action bar shows the action views of its visible items that have an action provider.</summary>
        internal void BuildOptionsMenu()
        {
            if (Lifecycle != State.Resumed)
                return;
            var menu = new Menu();
            var fragments = FragmentManager.Fragments.Where(f => f.HasOptionsMenu).ToList();
            fragments.ForEach(f => f.OnCreateOptionsMenu(menu, new MenuInflater()));
            fragments.ForEach(f => f.OnPrepareOptionsMenu(menu));
            menu.Items.Where(i => i.IsVisible && i.ActionProvider != null).ToList().ForEach(i => _ = i.ActionView);
            OptionsMenu = menu;
        }
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        /// <summary>The rebuild of the activity, on the main loop's next turn: it ends (pause, stop, destroy) and a new
        /// instance with its intent takes its place, brought to the state it had.</summary>
        public virtual void Recreate() => ActivityManager.Recreate(this);
    }

    public partial class Notification
    {
        public int Icon { get; set; }
        public Android.Graphics.Bitmap LargeIcon { get; set; }

        public partial class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }

            /// <summary>The notification as the builder holds it now.</summary>
            public Notification Notification { get; } = new Notification();

            public Builder SetOngoing(bool ongoing) { Notification.Ongoing = ongoing; return this; }
            public Builder SetContentTitle(string title) { Notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { Notification.ContentText = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { Notification.ContentIntent = intent; return this; }
            public Builder SetSmallIcon(int icon) { Notification.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { Notification.LargeIcon = icon; return this; }
            public Builder SetWhen(long when) { Notification.When = when; return this; }
            public Notification Build() => Notification;
        }
    }

    public partial class AlertDialog
    {
        public partial class Builder
        {
            private Context context;

            public Builder(Context context, int theme) : this(context) => this.context = context;

            private string Text(int resId) => (context ?? Application.Context).GetString(resId);

            public Builder SetTitle(int titleId) => SetTitle(Text(titleId));
            public Builder SetMessage(int messageId) => SetMessage(Text(messageId));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Text(textId), handler);
        }
    }
}

namespace Android.App
{
    public class ActionBar : Java.Lang.Object
    {
        public bool DisplayHomeAsUp { get; private set; }
        public bool DisplayShowHome { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
        public void SetDisplayShowHomeEnabled(bool showHome) => DisplayShowHome = showHome;
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void SetSplitBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
    }

    public partial class Fragment
    {
        public Android.Content.Res.Resources Resources => Activity.Resources;
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityFromFragment(this, intent, requestCode);
    }
}

namespace Android.Content
{
}

namespace Android.Graphics
{
    public static class M4ABitmapExtensions
    {
        public static void Recycle(this Bitmap bitmap) { }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
    }
}

namespace Android.Text
{
    public sealed class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(string text) => Editable = text;

        public string Editable { get; }
    }
}

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        None = 0,
        AntiAlias = 1,
        UnderlineText = 8,
    }

    /// <summary>A drawn path: the points it goes through.</summary>
    public class Path : Java.Lang.Object
    {
        public List<(float X, float Y)> Points { get; } = new List<(float, float)>();

        /// <summary>Where each sub-path (its MoveTo) starts in Points.</summary>
        public List<int> Starts { get; } = new List<int>();

        public void MoveTo(float x, float y)
        {
            Starts.Add(Points.Count);
            Points.Add((x, y));
        }

        public void LineTo(float x, float y) => Points.Add((x, y));
        public void QuadTo(float x1, float y1, float x2, float y2) => Points.Add((x2, y2));

        public void Reset()
        {
            Points.Clear();
            Starts.Clear();
        }

        public bool IsEmpty => Points.Count == 0;
    }
}

namespace Android.Graphics
{
    /// <summary>Image files are not decoded here (no image codec in the host): decoding gives null.</summary>
    public static partial class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts) => null;
    }
}

namespace Android.Webkit
{
    public partial class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; } = true;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        protected virtual void OnFinishInflate() { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }
        protected virtual int[] OnCreateDrawableState(int extraSpace) => new int[extraSpace];

        public sealed class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;

            public bool HasFocus { get; }
        }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public Android.Graphics.PaintFlags PaintFlags { get; set; }
        public int TextColor { get; private set; }

        public void SetTextColor(Android.Graphics.Color color) => TextColor = color;
        public void SetText(int resid) => Text = Context.GetString(resid);

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
    }
}
