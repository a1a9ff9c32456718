/*
 * Extends SoloAdapter so a drop-down list can use its own layout and converter while the closed
 * view keeps the base ones. The short constructor passes the same converter and layout for both,
 * which makes the drop-down look like the closed view.
 */
using Android.Content;
using Android.Views;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// Adapter with diffrent layouts for dropdown area than regular area.
    /// </summary>
    /// <typeparam name="T">Adapter element type</typeparam>
    public class DropDownSoloAdapter<T> : SoloAdapter<T>
        where T : class
    {
        private readonly ItemViewConverter<T> dropDownConverter;
        private readonly int dropDownLayout;

        public DropDownSoloAdapter(ItemViewConverter<T> viewConverter, Context context, int viewLayout)
            : this(viewConverter, viewConverter, context, viewLayout, viewLayout)
        {
        }

        public DropDownSoloAdapter(ItemViewConverter<T> viewConverter, ItemViewConverter<T> dropDownConverter, Context context, int viewLayout, int dropDownLayout)
            : base(viewConverter, context, viewLayout)
        {
            this.dropDownConverter = dropDownConverter;
            this.dropDownLayout = dropDownLayout;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // True only when no view was passed in and one is inflated below. The converter gets
            // it as its third argument, as in the base GetView.
            bool convertViewRecycled = convertView == null;

            // A recycled view is reused as it is, so the converter must reset every field it sets.
            convertView = convertView ?? LayoutInflater.From(Context).Inflate(dropDownLayout, null);

            dropDownConverter(GetItem(position), convertView, convertViewRecycled);

            return convertView;
        }
    }
}
