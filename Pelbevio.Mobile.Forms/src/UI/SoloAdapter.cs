using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// This is copied from implementation and the item view converter is injected to get rid of
    /// separate adapter implementation for every object type that is continuously the same.
    /// </summary>
    /// <param name="item"> Bond item. </param>
    /// <param name="view"> View to update. </param>
    /// <param name="dropDown"> True if the view has just been inflated. </param>
    /// <typeparam name="T"> Bond item type. </typeparam>
    public delegate void ItemViewConverter<T>(T item, View view, bool dropDown)
        where T : class;

    /// <summary>
    /// Array adapter that fills the item views by an injected converter.
    /// </summary>
    /// <typeparam name="T"> Bond items type.  </typeparam>
    public class SoloAdapter<T> : ArrayAdapter<T>
        where T : class
    {
        /// <summary>
        /// The view converter.
        /// </summary>
        private readonly ItemViewConverter<T> viewConverter;

        /// <summary>
        /// The layout.
        /// </summary>
        private readonly int layout;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.SoloAdapter`1"/> class.
        /// </summary>
        /// <param name="viewConverter">The view converter.</param>
        /// <param name="context">Context.</param>
        /// <param name="layout">Layout.</param>
        public SoloAdapter(ItemViewConverter<T> viewConverter, Context context, int layout)
            : base(context, layout)
        {
            this.layout = layout;
            this.viewConverter = viewConverter;
        }

        /// <summary>
        /// Sets the items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SetItems(ICollection<T> items)
        {
            // Clear and AddAll each notify the view, and NotifyDataSetChanged makes sure a final
            // refresh happens.
            Clear();
            // ArrayAdapter needs the non-generic ICollection, so the items are copied into a list
            // that implements it.
            AddAll(new List<T>(items));
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The created view</returns>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The flag is true when the view was just inflated, not when it was recycled.
            // Converters can use it for one-time setup such as finding child views.
            bool convertViewRecycled = convertView == null;

            // Inflating with a null parent drops layout parameters given on the root element of
            // the item layout.
            convertView = convertView ?? LayoutInflater.From(Context).Inflate(layout, null);

            viewConverter(GetItem(position), convertView, convertViewRecycled);

            return convertView;
        }
    }
}
