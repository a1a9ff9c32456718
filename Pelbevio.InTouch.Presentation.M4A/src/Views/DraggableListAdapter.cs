using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    /// <summary>
    /// Adapter for <see cref="DraggableListView"/>. It works in combination with the <see cref="DraggableListView"/> only.
    /// </summary>
    /// <typeparam name="T">An List of elements will be dragged.</typeparam>
    public abstract class DraggableListAdapter<T> : BaseAdapter<T>, IDraggableListAdapter where T : class
    {
        /// <summary>
        /// Resource id of the view inside each row that works as the drag handle.
        /// </summary>
        private readonly int handler;
        private T[] itemsArray;

        /// <summary>
        /// Initializes a new instance of the <see cref="DraggableListAdapter{T}"/> class.
        /// </summary>
        /// <param name="data">List of elements.</param>
        /// <param name="handler">Drag hanlder id.</param>
        protected DraggableListAdapter(IList<T> data, int handler)
        {
            this.handler = handler;
            this.ItemsList = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DraggableListAdapter{T}"/> class.
        /// </summary>
        /// <param name="handler">Drag handler id.</param>
        protected DraggableListAdapter(int handler) : this(null, handler)
        {
        }

        /// <summary>
        /// Event to be raised when dragging of list item starts.
        /// </summary>
        public event EventHandler ItemDrag;

        /// <summary>
        /// Event to be raised when dragging of list item ends.
        /// </summary>
        public event EventHandler ItemDrop;

        /// <summary>
        /// Gets the Id of the drag handler. In this case the root element of a list item is used as drag handler.
        /// </summary>
        public int DragHandler
        {
            get
            {
                return this.handler;
            }
        }

        /// <summary>
        /// Gets or sets the list of the list items.
        /// </summary>
        public IList<T> ItemsList
        {
            get
            {
                // A new list is returned, so changing it does not change the adapter. Changes go
                // through the setter.
                return new List<T>(itemsArray);
            }

            set
            {
                if (value != null)
                {
                    // The items are copied into a private array, so later changes to the caller's
                    // list are not seen until the setter is called again.
                    itemsArray = new T[value.Count];
                    value.CopyTo(itemsArray, 0);
                }
                else
                {
                    itemsArray = new T[0];
                }

                this.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Gets the number of list item count.
        /// </summary>
        public override int Count
        {
            get
            {
                return itemsArray.Length;
            }
        }

        /// <summary>
        /// Returns the list item for a specified position.
        /// </summary>
        /// <param name="position">Represents the item's id.</param>
        /// <returns>Returns the list item object at the specified index.</returns>
        public override T this[int position]
        {
            get
            {
                if (position < 0 || position >= this.Count)
                {
                    return null;
                }

                return itemsArray[position];
            }
        }

        /// <summary>
        /// Handle the item drag event.
        /// </summary>
        /// <param name="parent">Parent of the event.</param>
        /// <param name="view">The dragged view.</param>
        /// <param name="position">Starting position of the list item.</param>
        /// <param name="id">Id of the list item being dragged.</param>
        public void OnItemDrag(DraggableListView parent, View view, int position, long id)
        {
            if (this.ItemDrag != null)
            {
                ItemDrag(parent, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handle the item drop event.
        /// </summary>
        /// <param name="parent">Parent of the list.</param>
        /// <param name="view">Dragged view.</param>
        /// <param name="startPosition">Starting position of the list item.</param>
        /// <param name="endPosition">Ending position of the list item.</param>
        /// <param name="id">Id of the list item being dragged.</param>
        public void OnItemDrop(DraggableListView parent, View view, int startPosition, int endPosition, long id)
        {
            // Positions are shifted down by one, which assumes the list has exactly one header row
            // before the items.
            startPosition--;
            endPosition--;
            if (startPosition < 0 || startPosition >= itemsArray.Length)
            {
                return;
            }

            // A drop beyond either end is clamped to the first or last item.
            endPosition = Math.Max(endPosition, 0);
            endPosition = Math.Min(endPosition, itemsArray.Length - 1);

            // if can not move to this position, then return
            if (!this.CanDragItem(startPosition, endPosition))
            {
                return;
            }

            var selected = itemsArray[startPosition];

            // The items between the two positions move one step towards the start position, then
            // the selected item goes into the gap. Moving 1 to 3 in [A,B,C,D] gives [A,C,D,B].
            if (startPosition < endPosition)
            {
                for (int i = startPosition; i < endPosition; i++)
                {
                    itemsArray[i] = itemsArray[i + 1];
                }
            }
            else if (endPosition < startPosition)
            {
                for (int i = startPosition; i > endPosition; i--)
                {
                    itemsArray[i] = itemsArray[i - 1];
                }
            }

            // When the start and end are equal no item is shifted, and the item is written back to
            // its own place.
            itemsArray[endPosition] = selected;

            // This does not call NotifyDataSetChanged. The list view redraws through
            // InvalidateViews after the drop.
            if (this.ItemDrop != null)
            {
                this.ItemDrop(parent, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Method verifies whether the dragging of item is allowed to new position.
        /// Should be overriden in derived classes.
        /// </summary>
        /// <param name="startPosition">Position of the list item being draggged.</param>
        /// <param name="endPosition">New position of list item. The draggable list item is positioned before this item.</param>
        /// <returns>True, if the dragging of the list item is allowed.</returns>
        protected abstract bool CanDragItem(int startPosition, int endPosition);
    }
}
