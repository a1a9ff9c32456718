/*
 * Builds the data template for toolbar items as a horizontal stack that holds an SVG icon and a
 * text label. Visibility, icon source and text are bound one-way to the item's IsVisible,
 * ImageSource and Text properties.
 */
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class DocumentScanningPage : ContentPage
    {
        /// <summary>
        /// Each item realised from the returned template runs this factory and gets its own view
        /// tree. Subclasses can override it to supply a different layout.
        /// </summary>
        protected virtual DataTemplate LoadDataTemplate() =>
        new DataTemplate(() =>
        {
            var newDataTemplatePackage = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 2,
            };

            newDataTemplatePackage.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(CustomToolbarItem.IsVisible), BindingMode.OneWay));
            // When IsVisible matches "False", the width request drops to zero, so a hidden item
            // keeps no horizontal space in the toolbar.
            newDataTemplatePackage.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(CustomToolbarItem.IsVisible)),
                Value = "False",
                Setters =
                    {
                        new Setter { Property = StackLayout.WidthRequestProperty, Value = 0d},
                    }
            });

            // Icon size and cache key factory are read once, when the view is created. The casts
            // need those application resources to exist with matching types.
            var image = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Aspect = Aspect.AspectFit,
                InputTransparent = true,
                WidthRequest = (double)Application.Current.Resources["Dimension.Icon.Square.Small"],
                HeightRequest = (double)Application.Current.Resources["Dimension.Icon.Square.Small"],

                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                DownsampleToViewSize = true,
                CacheKeyFactory = (FFImageLoading.Forms.ICacheKeyFactory)Application.Current.Resources["GlobalCacheKeyFactory"],
            };
            image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding(nameof(CustomToolbarItem.ImageSource), BindingMode.OneWay));
            newDataTemplatePackage.Children.Add(image);

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(CustomToolbarItem.Text), BindingMode.OneWay));
            // Unlike the icon size, the font size is a dynamic resource, so it follows later
            // changes to "FontSize.Micro".
            label.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
            newDataTemplatePackage.Children.Add(label);

            return newDataTemplatePackage;
        });
    }
}
