using Android.Views;
using Android.Widget;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    /// <summary>
    /// The adapter a <see cref="DraggableListView"/> takes: the id of the drag handle in its rows, and the drag
    /// and the drop of a row, which the list reports with list positions.
    /// </summary>
    public interface IDraggableListAdapter : IListAdapter
    {
        /// <summary>
        /// Gets the id of the view inside each row that works as the drag handle; 0 means none.
        /// </summary>
        int DragHandler { get; }

        /// <summary>
        /// A row starts being dragged.
        /// </summary>
        void OnItemDrag(DraggableListView parent, View view, int position, long id);

        /// <summary>
        /// A dragged row is dropped at the end position.
        /// </summary>
        void OnItemDrop(DraggableListView parent, View view, int startPosition, int endPosition, long id);
    }
}
