/*
 * Builds a tabbed checklist group where each Wrap call adds one tab header to TabHostView and one
 * empty StackLayout page to ViewSwitcher, so tabs and pages pair up by position. Callers then fill
 * that page through CurrentWrapper.
 */
using System.Linq;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemTabGroupView : StackLayout, IWrappingView<IChecklistItemTabViewModel>
    {
        public ChecklistItemTabGroupView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns the page added by the latest Wrap; Last throws when ViewSwitcher has no
        /// children.
        /// </summary>
        public StackLayout CurrentWrapper => this.ViewSwitcher.Children.Last() as StackLayout;

        public void Wrap(IChecklistItemViewModel viewModel)
        {
            CustomTabItem customTabItem = new CustomTabItem
            {
                FormattedText = viewModel.Designation,
            };

            // Passes a plain CustomTabItem style as the default; resources are null when no
            // Application is current.
            customTabItem.Style = DictionaryUtility.ResolveValueFromDictionary<Style>(Application.Current?.Resources, "TabStyle", new Style(typeof(CustomTabItem)), null);

            this.TabHostView.Tabs.Add(customTabItem);

            StackLayout wrapper = new StackLayout
            {
                Padding = 0,
                Margin = 0,
            };

            // Added right after its tab so tab n and page n stay matched.
            this.ViewSwitcher.Children.Add(wrapper);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IChecklistItemTabGroupViewModel viewModel)
            {
                // A new context always starts on the first tab.
                viewModel.SelectedTab = 0;
            }
        }
    }
}
