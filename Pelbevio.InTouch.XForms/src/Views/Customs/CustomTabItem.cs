/*
 * A tab item whose content is a centred Label bound to the tab's own FormattedText, so styled text
 * set on the tab shows in it.
 */
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A tab of a checklist tab group showing the tab's formatted designation.
    /// </summary>
    public class CustomTabItem : TabItem
    {
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(CustomTabItem));

        public CustomTabItem()
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            // The source is the tab itself, so the label does not depend on the tab's binding
            // context.
            label.SetBinding(Label.FormattedTextProperty, new Binding(nameof(FormattedText), source: this));
            Content = label;
        }

        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
    }
}
