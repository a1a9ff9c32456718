/*
 * Picks DraggableTemplate only on Android and only when Sorting.GetIsSortable returns true for the
 * container; otherwise it picks NonDraggableTemplate. The item itself is not consulted.
 */
using Pelbevio.InTouch.XForms.Utils.Effects;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Selectors
{
    internal sealed class DraggableDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DraggableTemplate
        {
            get;
            set;
        }

        public DataTemplate NonDraggableTemplate
        {
            get;
            set;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return Device.RuntimePlatform == "Android" && Sorting.GetIsSortable(container)
                ? this.DraggableTemplate
                : this.NonDraggableTemplate;
        }
    }
}
