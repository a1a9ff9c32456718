/*
 * Builds a list-footer template holding a single "end tour" button. Each time the template creates
 * content, it makes a new button whose command and visibility bind by property name to the
 * inherited binding context.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class TourView : ContentView
    {
        private readonly DataTemplate tourEndFooterTemplate = new DataTemplate(() =>
        {
            Button button = new Button
            {
                Text = (string)new TranslateExtension { Text = "StationList_EndTourButton" }.ProvideValue(null),
                Style = (Style)Application.Current.Resources["Style.Button.Colored.Positive"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CommandParameter = false
            };
            // nameof only guards renames on the interface; the actual lookup happens at runtime
            // against whatever object is the binding context.
            button.SetBinding(Button.CommandProperty, nameof(ITourDetailsViewModel.TourStartEndCommand));
            button.SetBinding(VisualElement.IsVisibleProperty, nameof(ITourDetailsViewModel.IsTourEndVisible));

            // Reading a missing key from Application.Current.Resources throws, so these style and
            // padding keys must exist before content is created.
            Grid layout = new Grid
            {
                Padding = (Thickness)Application.Current.Resources["Padding.ListView.Footer.Buttons"],
                Children =
                {
                    button
                }
            };

            return layout;
        });
    }
}
