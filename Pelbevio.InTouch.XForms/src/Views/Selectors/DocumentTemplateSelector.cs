/*
 * Picks Template for items that implement IDocument with IsHighlighted set, and FallbackTemplate
 * for everything else, including null or non-document items.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Selectors
{
    internal sealed class DocumentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FallbackTemplate
        {
            get;
            set;
        }

        public DataTemplate Template
        {
            get;
            set;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is IDocument document && document.IsHighlighted ? this.Template : this.FallbackTemplate;
        }
    }
}
