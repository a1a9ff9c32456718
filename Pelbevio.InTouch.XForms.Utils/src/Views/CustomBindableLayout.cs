/*
 * Attached ItemsSource and ItemTemplate properties whose change callbacks copy each new value onto
 * Xamarin.Forms' BindableLayout properties of the same object.
 */
using System.Collections;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    /// <summary>
    /// Fills a layout with one view per item of ItemsSource, made from ItemTemplate (through
    /// Xamarin.Forms' BindableLayout).
    /// </summary>
    public static class CustomBindableLayout
    {
        /// <summary>
        /// Forwarding happens only on change, so the null default is never pushed. Values set
        /// directly on BindableLayout are not reflected back here.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(CustomBindableLayout), null, propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(CustomBindableLayout), null, propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        /// <summary>
        /// Reads this class's stored value, which can differ from BindableLayout's if that was set
        /// directly.
        /// </summary>
        public static IEnumerable GetItemsSource(BindableObject layout) => (IEnumerable)layout.GetValue(ItemsSourceProperty);

        public static void SetItemsSource(BindableObject layout, IEnumerable value) => layout.SetValue(ItemsSourceProperty, value);

        public static DataTemplate GetItemTemplate(BindableObject layout) => (DataTemplate)layout.GetValue(ItemTemplateProperty);

        public static void SetItemTemplate(BindableObject layout, DataTemplate value) => layout.SetValue(ItemTemplateProperty, value);
    }
}
