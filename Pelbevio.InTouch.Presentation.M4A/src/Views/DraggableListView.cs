#pragma warning disable XA0004
using System;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using Android.Runtime;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    /// <summary>
    /// List view whose items can be reordered by dragging them at their drag handle.
    /// </summary>
    public class DraggableListView : ListView
    {
        /// <summary>
        /// Used to add, move and remove the floating drag image as its own window above the list.
        /// </summary>
        private IWindowManager windowManager;
        private bool inDragMode;
        private int dragHandler;
        /// <summary>
        /// Distance from the touch point to the top of the dragged row, corrected by the list's
        /// offset on screen, so the image keeps its grip point while it follows the finger.
        /// </summary>
        private int dragPointOffset;   // Middle of dragged view

        private ImageView dragView;

        /// <summary>
        /// The row hidden while its image is dragged, so it can be shown again on drop.
        /// </summary>
        private View draggedView;

        private IDraggableListAdapter draggableAdapter;

        /// <summary>
        /// Adapter position of the row being dragged, or -1 when no drag is active; StopDragging
        /// resets it to -1.
        /// </summary>
        private int startPosition = -1;

        /// <summary>
        /// initializes a new DraggableListView
        /// </summary>
        /// <param name="context"></param>
        public DraggableListView(Context context) : base(context)
        {
            Initialize();
        }

        /// <summary>
        /// initializes a new DraggableListView
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        public DraggableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        /// <summary>
        /// initializes a new DraggableListView
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        /// <param name="defStyle"></param>
        public DraggableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Gets or sets whether the dragging in current list is enabled.
        /// </summary>
        public bool DraggingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the draggable list adapter from which the list gets the list items
        /// </summary>
        public IDraggableListAdapter DraggableListAdapter
        {
            get
            {
                return draggableAdapter;
            }

            set
            {
                // The adapter is set on the list first, then kept typed so the list can call
                // OnItemDrag and OnItemDrop. A null value throws when DragHandler is read.
                Adapter = value;
                draggableAdapter = value;

                dragHandler = value.DragHandler;
            }
        }

        /// <summary>
        /// Method checks whether the current touch event is the item dragging event.
        /// </summary>
        /// <param name="e">MotionEvent parameters.</param>
        /// <returns>True if the item is being dragged.</returns>
        public bool IsDragging(MotionEvent e)
        {
            if (inDragMode)
            {
                return true;
            }

            // A handle id of 0 means no drag handle, so no touch can start a drag.
            if (dragHandler == 0)
            {
                return false;
            }

            int x = (int)e.GetX();
            int y = (int)e.GetY();

            // PointToPosition returns -1 when the point is not over a row, for example over a
            // divider or below the last row.
            int touchedPosition = PointToPosition(x, y);
            if (touchedPosition == -1)
            {
                return false;
            }

            // Convert the touched position to childIndex in the current item
            int childIndex = touchedPosition - FirstVisiblePosition;

            // Get a reference to the item that is touched
            var childView = GetChildAt(childIndex);

            // Is the child view of that list has child of the drag handler type.
            var dragHandleView = childView.FindViewById(dragHandler);
            if (dragHandleView == null)
            {
                return false;
            }

            // Get the relative coordinates of the item. (It returns in the left and top property)
            int top = childView.Top + dragHandleView.Top;
            int bottom = top + dragHandleView.Height;
            int left = childView.Left + dragHandleView.Left;
            int right = left + dragHandleView.Width;

            // Does the touch position intersect with the drag handle of that item?
            if (left <= x && x <= right && top <= y && y <= bottom)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the touch events on list and will initiate the drag item process on the list.
        /// </summary>
        /// <param name="e">MotionEvent parameters.</param>
        /// <returns>Returns the base class OnTouchEvent handling the events.</returns>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var action = e.Action;
            var x = (int)e.GetX();
            var y = (int)e.GetY();

            // Lets check the current done is on drag handle
            if ((action == MotionEventActions.Down) && IsDragging(e))
            {
                inDragMode = true;
            }

            // Without drag mode, or with dragging disabled, the normal list handling (scrolling,
            // clicks) gets the event. Once drag mode is on, the base class no longer gets the
            // events.
            if (!inDragMode || !DraggingEnabled)
            {
                return base.OnTouchEvent(e);
            }

            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        startPosition = PointToPosition(x, y);
                        if (startPosition != -1)
                        {
                            int childIndex = startPosition - FirstVisiblePosition;

                            dragPointOffset = y - GetChildAt(childIndex).Top;

                            // We update the drag point to the start position of the larger list.
                            dragPointOffset -= (int)e.RawY - y;

                            StartDragging(childIndex, y);
                            Dragging(0, y);
                        }
                    }
                    break;

                case MotionEventActions.Move:
                    Dragging(0, y);
                    break;

                // Cancel and any other action also end the drag, so the floating image is never
                // left on screen.
                case MotionEventActions.Up:
                default:
                    {
                        inDragMode = false;
                        if (startPosition != -1)
                        {
                            int endPosition = PointToPosition(x, y);
                            // A drop on a footer row or below the last item gives -1, so the drop
                            // is ignored and only the image is cleared.
                            if (endPosition > Count - FooterViewsCount - 1)
                            {
                                endPosition = -1;
                            }

                            // The child index is computed again here. If the list scrolled during
                            // the drag, it may point to a different visible row, so StopDragging
                            // uses the row hidden at the start.
                            StopDragging(startPosition - FirstVisiblePosition, endPosition);
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Initialize the variable for current list.
        /// </summary>
        private void Initialize()
        {
            // GetSystemService returns a Java object, so it has to be cast through JNI and cannot
            // be cast in C#.
            var manager = Context.GetSystemService(Context.WindowService);
            windowManager = manager.JavaCast<IWindowManager>();
        }

        /// <summary>
        /// Start dragging the item to different position
        /// </summary>
        /// <param name="childIndex">Current position of the child</param>
        /// <param name="y">Y point of the screen</param>
        private void StartDragging(int childIndex, int y)
        {
            var v = GetChildAt(childIndex);

            if (v == null)
            {
                return;
            }

            long id = GetItemIdAtPosition(startPosition);
            if (DraggableListAdapter == null)
            {
                return;
            }

            // Listeners are told before the row is hidden and its snapshot is taken.
            DraggableListAdapter.OnItemDrag(this, v, startPosition, id);

            v.DrawingCacheEnabled = true;
            // The drawing cache background is set to match the theme, so transparent parts of the
            // row are not drawn black or see-through in the opaque drag window.
            v.DrawingCacheBackgroundColor = PreferenceManager.Instance.IsDark ? Color.Black : Color.White;

            // This copies the cached bitmap so the image stays valid after the cache is destroyed
            // in StopDragging.
            var bitmap = Bitmap.CreateBitmap(v.DrawingCache);

            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
            lp.Gravity = GravityFlags.Top | GravityFlags.Left;
            lp.X = 0;
            lp.Y = y - dragPointOffset;
            lp.Height = ViewGroup.LayoutParams.WrapContent;
            lp.Width = ViewGroup.LayoutParams.WrapContent;
            // The window takes no touches or focus, so all Move and Up events still reach this
            // list. LayoutNoLimits lets it move partly off screen.
            lp.Flags = WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchable | WindowManagerFlags.KeepScreenOn | WindowManagerFlags.LayoutInScreen | WindowManagerFlags.LayoutNoLimits;
            lp.Format = Format.Opaque;
            lp.WindowAnimations = 0;

            ImageView imageView = new ImageView(Context);
            imageView.SetImageBitmap(bitmap);

            // The same layout params object is read back in Dragging and changed there.
            windowManager.AddView(imageView, lp);
            dragView = imageView;
            draggedView = v;

            // The original row is hidden, not removed, so the list layout stays as it is while the
            // image stands in for it.
            v.Visibility = ViewStates.Invisible;
            v.Invalidate();
            return;
        }

        private void Dragging(int x, int y)
        {
            if (dragView == null)
            {
                return;
            }

            WindowManagerLayoutParams lp = (WindowManagerLayoutParams)dragView.LayoutParameters;
            // The image is always drawn 10px in from the left, because every caller passes x = 0.
            lp.X = x + 10;
            lp.Y = y - dragPointOffset;
            windowManager.UpdateViewLayout(dragView, lp);
        }

        /// <summary>
        /// Stops dragging and drops the item at the end position.
        /// </summary>
        /// <param name="childIndex">Current position of the child</param>
        private void StopDragging(int childIndex, int endPosition)
        {
            if (dragView == null)
            {
                return;
            }

            // Get a reference to the selected item
            var v = draggedView ?? GetChildAt(childIndex);
            draggedView = null;

            if (endPosition != -1)
            {
                long id = GetItemIdAtPosition(startPosition);
                if (DraggableListAdapter != null)
                {
                    this.DraggableListAdapter.OnItemDrop(this, v, startPosition, endPosition, id);
                }
            }

            // Release image view
            dragView.Visibility = ViewStates.Gone;
            // The window has to be removed before the reference is dropped, or the floating view
            // would stay attached to the window manager.
            windowManager.RemoveView(dragView);
            dragView.SetImageDrawable(null);
            dragView = null;

            // Release selecte item parameters
            v.DrawingCacheEnabled = false;
            v.DestroyDrawingCache();

            v.Visibility = ViewStates.Visible;

            // Reset to the initial value
            startPosition = -1;
            // This rebuilds the visible rows so they show the order the adapter now holds.
            InvalidateViews();
        }
    }
}
