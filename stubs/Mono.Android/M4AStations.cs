// Stand-in for the parts of Android the M4A app's tour and station screens call: a list's rows (the list binds its
// adapter's row for a position when the row is looked at, anew after the adapter's data changed, and lays its rows out one row height apart from the top,
// header rows first and footer rows last), the checked positions of its choice mode, the drag of a row (touch
// positions, the window manager's floating views, drawing caches), the result of an activity a fragment started (it goes to the fragment), a dialog fragment added
// before its dialog is made, the text of a list dialog's rows, and a tap on a context menu's item. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public partial class ListView
    {
        /// <summary>The height of each row here.</summary>
        internal const int RowHeight = 100;

        private readonly List<View> headers = new List<View>();
        private readonly List<View> footers = new List<View>();

        /// <summary>The adapter's rows by list position, and whether each shows its item now.</summary>
        private readonly Dictionary<int, (View Row, bool Bound)> rows = new Dictionary<int, (View, bool)>();

        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context) { }

        public ChoiceMode ChoiceMode { get; set; }
        public SparseBooleanArray CheckedItemPositions { get; } = new SparseBooleanArray();
        public int HeaderViewsCount => headers.Count;
        public int FooterViewsCount => footers.Count;

        /// <summary>Every row is shown here, from the first.</summary>
        public int FirstVisiblePosition => 0;

        /// <summary>Checks the position (in choice mode), and a checkable row shown for it.</summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None)
                return;
            if (ChoiceMode == ChoiceMode.Single)
                CheckedItemPositions.Clear();
            CheckedItemPositions.Put(position, value);
            if (rows.TryGetValue(position, out var row) && row.Row is ICheckable checkable)
                checkable.Checked = value;
        }

        public void ClearChoices() => CheckedItemPositions.Clear();

        /// <summary>As Android lays the list out again, the rows show the changed data when next looked at.</summary>
        protected override void OnDataSetChanged(object sender, EventArgs e) => InvalidateViews();

        /// <summary>The rows show their items anew when next looked at.</summary>
        public void InvalidateViews()
        {
            foreach (var position in rows.Keys.ToList())
                rows[position] = (rows[position].Row, false);
        }

        /// <summary>The list position of the row at the point, or -1 below the last row.</summary>
        public int PointToPosition(int x, int y) => y >= 0 && y / RowHeight < Count ? y / RowHeight : -1;

        public long GetItemIdAtPosition(int position)
        {
            int item = position - HeaderViewsCount;
            if (Adapter == null || item < 0 || item >= Adapter.Count)
                return -1;
            return Adapter is BaseAdapter adapter ? adapter.GetItemId(item) : item;
        }

        /// <summary>
        /// The row at the list position: a header, the adapter's view of the item (bound as Android binds a row, with its
        /// check state in choice mode) or a footer.
        /// </summary>
        public View GetChildAt(int index)
        {
            if (index < 0 || index >= Count)
                return null;
            View row;
            if (index < HeaderViewsCount)
                row = headers[index];
            else if (index >= Count - FooterViewsCount)
                row = footers[index - (Count - FooterViewsCount)];
            else if (rows.TryGetValue(index, out var shown) && shown.Bound)
                row = shown.Row;
            else
            {
                row = Adapter.GetView(index - HeaderViewsCount, shown.Row, this);
                row.Parent = this;
                if (ChoiceMode != ChoiceMode.None && row is ICheckable checkable)
                    checkable.Checked = CheckedItemPositions.Get(index);
                rows[index] = (row, true);
            }

            row.Top = index * RowHeight;
            row.Height = RowHeight;
            return row;
        }
    }

    public sealed partial class SparseBooleanArray
    {
        public int KeyAt(int index) => values.Keys.OrderBy(k => k).ElementAt(index);
        public bool ValueAt(int index) => values[KeyAt(index)];
        public void Clear() => values.Clear();
    }
}

namespace Android.Views
{
    public partial class View
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public Android.Graphics.Color DrawingCacheBackgroundColor { get; set; }

        /// <summary>The view's image while its drawing cache is on (a blank bitmap of its size).</summary>
        public Android.Graphics.Bitmap DrawingCache =>
            DrawingCacheEnabled ? Android.Graphics.Bitmap.CreateBitmap(Math.Max(Width, 1), Math.Max(Height, 1), Android.Graphics.Bitmap.Config.Argb8888) : null;

        public void DestroyDrawingCache() { }
    }

    public sealed partial class MotionEvent
    {
        /// <summary>The point on the screen: views lie at the screen's origin here.</summary>
        public float RawY => GetY();
    }

    public partial interface IWindowManager
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    /// <summary>The views shown in windows of their own (as a dragged row's image), with their window's settings.</summary>
    internal sealed partial class WindowManager
    {
        internal List<View> Views { get; } = new List<View>();

        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            Views.Add(view);
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;

        public void RemoveView(View view) => Views.Remove(view);
    }

    public sealed partial class WindowManagerLayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public GravityFlags Gravity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public Android.Graphics.Format Format { get; set; }
        public int WindowAnimations { get; set; }
    }
}

namespace Android.Graphics
{
    public enum Format
    {
        Opaque = -1,
        Transparent = -2,
        Translucent = -3,
    }

    public sealed partial class Bitmap
    {
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height);
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>The fragments waiting for the result of an activity they started, by request code.</summary>
        private readonly Dictionary<int, Fragment> fragmentRequests = new Dictionary<int, Fragment>();

        /// <summary>Starts the activity for the fragment: its result goes to the fragment, not to this activity.</summary>
        public void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode >= 0)
                fragmentRequests[requestCode] = fragment;
            StartActivityForResult(intent, requestCode);
        }

        private bool DeliverToFragment(int requestCode, Result resultCode, Intent data)
        {
            if (!fragmentRequests.Remove(requestCode, out var fragment))
                return false;
            fragment.OnActivityResult(requestCode, resultCode, data);
            return true;
        }

        /// <summary>A tap on the item of the open context menu, as a user makes it: the activity's fragments handle it,
        /// then the menu closes.</summary>
        public void SelectContextMenuItem(int id)
        {
            var menu = OpenedContextMenu ?? throw new InvalidOperationException("No context menu is open.");
            var item = menu.FindItem(id) ?? throw new InvalidOperationException($"The context menu shows no item {id}.");
            OpenedContextMenu = null;
            FragmentManager.Fragments.ToList().Any(f => f.OnContextItemSelected(item));
            OnContextMenuClosed(menu);
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        /// <summary>The text the view shows: its own, or the first of its descendants' (as a list item's view shows it).</summary>
        internal string ShownText() => this is Android.Widget.TextView text && !string.IsNullOrEmpty(text.Text) ? text.Text : children.Select(c => c.ShownText()).FirstOrDefault(t => t != null);
    }
}

namespace Android.App
{
    public sealed partial class FragmentTransaction
    {
        /// <summary>The fragment manager the transaction runs in (a dialog fragment is added before its dialog is made).</summary>
        internal FragmentManager Manager => manager;
    }
}
