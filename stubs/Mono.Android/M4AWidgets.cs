// Stand-in for the Android widgets, menus and dialogs the M4A app's screens use: layouts hold their child
// views, lists show their adapter's items, menus hold the items the app adds (an action provider makes its
// item's action view), pickers and dialogs are shown as the host's dialogs. Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        bool IsVisible { get; }
        ActionProvider ActionProvider { get; }
        View ActionView { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void SetGroupVisible(int group, bool visible);
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    /// <summary>An action view of a menu item.</summary>
    public class ActionProvider : Java.Lang.Object
    {
        public ActionProvider(Context context) => Context = context;

        public Context Context { get; }

        public virtual View OnCreateActionView() => null;
    }

    /// <summary>A menu: the items the app adds or inflates from its menu resources (AndroidHost.LoadMenus).</summary>
    public sealed class Menu : Java.Lang.Object, IContextMenu
    {
        private readonly List<MenuItem> items = new List<MenuItem>();

        /// <summary>The items in their order, as a user sees them (visible or not).</summary>
        public IReadOnlyList<IMenuItem> Items => items;

        public IMenuItem FindItem(int id) => items.Find(i => i.ItemId == id);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The order argument is ignored, so items stay in the order they were added, while
            // Android sorts a menu's items by their order value.
            var item = new MenuItem(groupId, itemId) { Title = title };
            items.Add(item);
            return item;
        }

        public void SetGroupVisible(int group, bool visible) => items.FindAll(i => i.GroupId == group).ForEach(i => i.SetVisible(visible));

        internal sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int groupId, int itemId) => (GroupId, ItemId) = (groupId, itemId);

            public int GroupId { get; }
            public int ItemId { get; }
            public string Title { get; set; }
            public bool IsVisible { get; private set; } = true;
            public bool IsEnabled { get; private set; } = true;
            public ActionProvider ActionProvider { get; set; }

            /// <summary>The item's view in the action bar: its action provider makes it when it is first asked for, as Android does.</summary>
            public View ActionView => actionView ??= ActionProvider?.OnCreateActionView();
            private View actionView;

            public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
            public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
            public IMenuItem SetTitle(string title) { Title = title; return this; }
            public IMenuItem SetTitle(int title) => SetTitle(Android.App.Application.Context.GetString(title));
            /// <summary>
            /// The icon resource is ignored and nothing changes, unlike Android, which sets it as
            /// the item's icon.
            /// </summary>
            public IMenuItem SetIcon(int iconRes) => this;
        }
    }

    /// <summary>
    /// Inflates the menus the host loaded: each item (also inside a group, whose id it takes) with its id, title
    /// (@string/ of the app's resources) and visibility, and the action provider android:actionProviderClass names.
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public void Inflate(int menuRes, IMenu menu)
        {
            if (!Android.App.AndroidHost.Menus.TryGetValue(menuRes, out var resource))
                return;
            int Id(System.Xml.Linq.XElement e)
            {
                var id = (string)e.Attribute(System.Xml.Linq.XName.Get("id", AndroidNs));
                return id == null ? 0 : (int)resource.Resources.GetNestedType("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
            }

            foreach (var element in resource.Root.Descendants("item"))
            {
                var title = (string)element.Attribute(System.Xml.Linq.XName.Get("title", AndroidNs));
                if (title != null && title.StartsWith("@string/"))
                    title = Android.App.Application.Context.GetString((int)resource.Resources.GetNestedType("String").GetField(title.Substring(8)).GetValue(null));
                // Every item is added with order 0, and only id, title, visible and
                // actionProviderClass are read; attributes such as icon, enabled or showAsAction,
                // which Android's inflater applies, have no effect here.
                var item = (Menu.MenuItem)menu.Add(element.Parent.Name.LocalName == "group" ? Id(element.Parent) : 0, Id(element), 0, title);
                item.SetVisible((string)element.Attribute(System.Xml.Linq.XName.Get("visible", AndroidNs)) != "false");
                var provider = (string)element.Attribute(System.Xml.Linq.XName.Get("actionProviderClass", AndroidNs));
                if (provider != null)
                    item.ActionProvider = (ActionProvider)Activator.CreateInstance(LayoutInflater.AppType(provider), Android.App.Application.Context);
            }
        }
    }
}

namespace Android.Widget
{
    public interface ICheckable
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        /// <summary>
        /// The attribute set is ignored, so layout attributes such as android:orientation, which
        /// Android applies from the XML, leave Orientation at Horizontal.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(Android.App.Application.Context) { }

        public Orientation Orientation { get; set; }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        event EventHandler DataSetChanged;
    }

    /// <summary>A list adapter the app derives from.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public event EventHandler DataSetChanged;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        private IListAdapter adapter;

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                    adapter.DataSetChanged -= OnDataSetChanged;
                adapter = value;
                if (adapter != null)
                    adapter.DataSetChanged += OnDataSetChanged;
            }
        }

        /// <summary>The adapter told of changed data (NotifyDataSetChanged): its views show it anew.</summary>
        protected virtual void OnDataSetChanged(object sender, EventArgs e) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>A tap on the item at the position, as a user makes it.</summary>
        public void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, null, position, position));

        public sealed class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) => (Parent, View, Position, Id) = (parent, view, position, id);

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public enum TranscriptMode
    {
        Disabled = 0,
        Normal = 1,
        AlwaysScroll = 2,
    }

    public partial class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context) { }

        public TranscriptMode TranscriptMode { get; set; }
        public bool StackFromBottom { get; set; }

        /// <summary>
        /// Headers and footers are added here as child views, whereas Android's AdapterView throws
        /// on AddView and shows them as rows of the list instead.
        /// </summary>
        public void AddHeaderView(View view) { AddView(view); headers.Add(view); }
        public void AddFooterView(View view) { AddView(view); footers.Add(view); }
    }

    public partial class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// ItemSelected fires at once on every call, even for the position already selected,
        /// whereas Android reports only a changed selection.
        /// </summary>
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        public sealed class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }

    public class CompoundButton : Button, ICheckable
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }

        public bool Checked { get; set; }

        public void Toggle() => Checked = !Checked;
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// The id is stored and the event fires on every call, and no RadioButton is checked or
        /// unchecked; Android's Check returns early for the id already checked and sets the checked
        /// state of the group's buttons.
        /// </summary>
        public void Check(int id)
        {
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) => CheckedId = checkedId;

            public int CheckedId { get; }
        }
    }

    public class MultiAutoCompleteTextView : EditText
    {
        public MultiAutoCompleteTextView(Context context) : base(context) { }
    }

    public sealed partial class SparseBooleanArray : Java.Lang.Object
    {
        private readonly Dictionary<int, bool> values = new Dictionary<int, bool>();

        public int Size() => values.Count;
        public bool Get(int key) => values.TryGetValue(key, out var value) && value;
        public void Put(int key, bool value) => values[key] = value;
    }

    /// <summary>A popup menu over a view; its items are what the app adds.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context context;

        /// <summary>
        /// The anchor view is ignored, so nothing places the popup against it as Android does.
        /// </summary>
        public PopupMenu(Context context, View anchor) => this.context = context;

        public IMenu Menu { get; } = new Android.Views.Menu();
        public MenuInflater MenuInflater { get; } = new MenuInflater();
        public bool IsShowing { get; private set; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Show() => IsShowing = Android.App.Activity.ShowPopup(context, this, true);
        public void Dismiss() => IsShowing = Android.App.Activity.ShowPopup(context, this, false);

        /// <summary>A tap on a shown item, as a user makes it.</summary>
        public void Click(int itemId) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(Menu.FindItem(itemId)));

        public sealed class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) => Item = item;

            public IMenuItem Item { get; }
            public bool Handled { get; set; }
        }
    }
}

namespace Android.App
{
    /// <summary>A dialog with a content view.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) => Context = context;

        internal Dialog() { }

        public Context Context { get; }
        public bool IsShowing { get; private set; }

        public virtual void Show() => IsShowing = Activity.ShowPopup(Context, this, true);
        public virtual void Dismiss() => IsShowing = Activity.ShowPopup(Context, this, false);
        /// <summary>
        /// Does nothing in this stub; Android sets whether a touch outside the dialog's window
        /// cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
    }

    /// <summary>A fragment that shows the dialog it creates.</summary>
    public partial class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(0, this, tag).Commit();
            manager.ExecutePendingTransactions();
            Dialog = OnCreateDialog(null);
            Dialog?.Show();
        }

        public void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }
    }

    public class DatePickerDialog : Dialog
    {
        private readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public DateTime Date { get; private set; }

        public void UpdateDate(DateTime date) => Date = date.Date;

        /// <summary>The user picks a date (month counted from 0, as Android does).</summary>
        public void Set(int year, int monthOfYear, int dayOfMonth)
        {
            Dismiss();
            callBack?.Invoke(this, new DateSetEventArgs(year, monthOfYear, dayOfMonth));
        }

        public sealed class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) => Date = new DateTime(year, monthOfYear + 1, dayOfMonth);

            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : Dialog
    {
        private readonly EventHandler<TimeSetEventArgs> callBack;

        /// <summary>
        /// is24HourView is ignored; Android uses it to choose between a 24-hour and an AM/PM clock.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.callBack = callBack;
            UpdateTime(hourOfDay, minute);
        }

        public TimeSpan Time { get; private set; }

        public void UpdateTime(int hourOfDay, int minute) => Time = new TimeSpan(hourOfDay, minute, 0);

        /// <summary>The user picks a time.</summary>
        public void Set(int hourOfDay, int minute)
        {
            Dismiss();
            callBack?.Invoke(this, new TimeSetEventArgs(hourOfDay, minute));
        }

        public sealed class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) => (HourOfDay, Minute) = (hourOfDay, minute);

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }


    [Flags]
    public enum EnableCarModeFlags { None = 0, GoCarHome = 1 }

    [Flags]
    public enum DisableCarModeFlags { None = 0, GoHome = 1 }

    public class UiModeManager : Java.Lang.Object
    {
        internal static UiModeManager Instance { get; } = new UiModeManager();

        public Android.Content.Res.UiMode CurrentModeType { get; private set; } = Android.Content.Res.UiMode.Normal;

        /// <summary>
        /// The flags are ignored and only the mode type changes, while Android with GoCarHome also
        /// switches to the car home activity.
        /// </summary>
        public void EnableCarMode(EnableCarModeFlags flags) => CurrentModeType = Android.Content.Res.UiMode.Car;
        public void DisableCarMode(DisableCarModeFlags flags) => CurrentModeType = Android.Content.Res.UiMode.Normal;
    }
}

namespace Android.Webkit
{
    public class ConsoleMessage : Java.Lang.Object
    {
        public ConsoleMessage(string message, string sourceId, int lineNumber) => (text, source, line) = (message, sourceId, lineNumber);

        private readonly string text;
        private readonly string source;
        private readonly int line;

        public string Message() => text;
        public string SourceId() => source;
        public int LineNumber() => line;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
    }
}

namespace Android.Support.V4.App
{
    /// <summary>Replies typed on a wearable: the host has none, so an intent carries no results.</summary>
    public static class RemoteInput
    {
        public static Android.OS.Bundle GetResultsFromIntent(Intent intent) => null;
    }
}
