using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Effects
{
    /// <summary>
    /// Marks a list whose rows the user may reorder by dragging.
    /// </summary>
    public static class Sorting
    {
        public static readonly BindableProperty IsSortableProperty = BindableProperty.CreateAttached("IsSortable", typeof(bool), typeof(Sorting), false);

        public static bool GetIsSortable(BindableObject view) => (bool)view.GetValue(IsSortableProperty);

        public static void SetIsSortable(BindableObject view, bool value) => view.SetValue(IsSortableProperty, value);
    }
}
