/*
 * Supplies the page with two control templates that pass the templated parent's BindingContext
 * down through TemplateBinding. One shows just a tour view; the other lays the tour view and a
 * stop view side by side at half width each. The stop view is bound to the active stop view model
 * and is visible only when that value is non-null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : ContentPage
    {
        private ControlTemplate CreateTourTemplate()
        {
            return new ControlTemplate(() =>
            {
                var tourView = new TourView();
                tourView.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext"));
                return tourView;
            });
        }

        private ControlTemplate CreateTourWithActiveStopTemplate()
        {
            return new ControlTemplate(() =>
            {
                var layout = new FlexLayout
                {
                    Direction = FlexDirection.Row,
                    AlignContent = FlexAlignContent.SpaceEvenly,
                    JustifyContent = FlexJustify.SpaceEvenly,
                };

                var tourView = new TourView();
                // A relative basis of 0.5 gives the view 50% of the row's width.
                FlexLayout.SetBasis(tourView, new FlexBasis(0.5f, true));
                tourView.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext"));
                layout.Children.Add(tourView);

                var stopView = new StopView
                {
                    Margin = new Thickness(0, 0, 8, 0),
                };
                FlexLayout.SetBasis(stopView, new FlexBasis(0.5f, true));
                // Visibility comes from passing ActiveStopViewModel through the converter found by
                // FindNotNullConverter.
                stopView.SetBinding(IsVisibleProperty, new TemplateBinding("BindingContext.ActiveStopViewModel", converter: FindNotNullConverter()));
                stopView.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext.ActiveStopViewModel"));
                layout.Children.Add(stopView);

                return layout;
            });
        }

        private IValueConverter FindNotNullConverter()
        {
            const string key = "NotNullConverter";
            // Page resources are checked first, so a page-level entry overrides the
            // application-level one.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue as IValueConverter;
            }

            object appValue = null;
            // A missing application or resource dictionary leaves appValue null.
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            // Returns null when neither dictionary has the key or the value is not an
            // IValueConverter.
            return appValue as IValueConverter;
        }
    }
}
