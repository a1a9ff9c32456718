/*
 * Builds the row template for the stop list, where each row is a view cell holding a four-column,
 * two-row grid with a status icon, caption and description texts, a station type icon and a fixed
 * menu icon. Sizes, paddings, colors and the image cache key factory come from resources, looked
 * up on this view first and then on the application through GetResource. The icons and texts bind
 * by property name to IStopListElementViewModel members, so each item needs those properties.
 * Colors and font sizes set as dynamic resources follow later resource changes, while values read
 * through GetResource are fixed when a cell is built.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Models;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// EN: The TourView class.
    /// DE: Die Klasse TourView.
    /// </summary>
    public partial class TourView : ContentView
    {
        /// <summary>
        /// EN: Creates the item template of a stop list element.
        /// DE: Erzeugt die Vorlage eines Elements der Stoppliste.
        /// </summary>
        /// <returns>The data template.</returns>
        private DataTemplate CreateStopListElementTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls
            // and reads the resources again.
            return new DataTemplate(() =>
            {
                var cell = new ExtendedViewCell();
                // Set as a dynamic resource so the highlight color follows later changes to that
                // resource.
                cell.SetDynamicResource(ExtendedViewCell.HighlightColorProperty, "Color.List.Cell.Highlighted");

                var grid = new Grid
                {
                    Padding = (Thickness)this.GetResource("Padding.ListView.ItemTemplate"),
                    RowSpacing = 0d,
                };
                // Column 0 holds the status icon, column 1 takes the remaining width for the
                // texts, column 2 the station type icon and column 3 the menu icon; each cast
                // fails if the resource holds another type.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)this.GetResource("Dimension.GridLength.Image.Square") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)this.GetResource("Dimension.GridLength.Image.StationType.Square") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)this.GetResource("Dimension.GridLength.Image.BurgerButton.Square") });
                // Caption sits in row 0 and description in row 1; the icons span both rows so they
                // are centered over the whole row.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var statusImage = new SvgCachedImage
                {
                    HeightRequest = (double)this.GetResource("Dimension.Icon.Square.Medium"),
                    WidthRequest = (double)this.GetResource("Dimension.Icon.Square.Medium"),
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    CacheKeyFactory = (ICacheKeyFactory)this.GetResource("GlobalCacheKeyFactory"),
                };
                Grid.SetRow(statusImage, 0);
                Grid.SetColumn(statusImage, 0);
                Grid.SetRowSpan(statusImage, 2);
                // OneWay: the image follows the view model's source but never writes back to it.
                statusImage.SetBinding(CachedImage.SourceProperty, nameof(IStopListElementViewModel.StatusImageSource), BindingMode.OneWay);
                grid.Children.Add(statusImage);

                var captionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // The caption is cut at the tail to stay on one line, while the description below
                // wraps and can make its Auto row taller.
                captionLabel.SetBinding(Label.TextProperty, nameof(IStopListElementViewModel.Caption));
                Grid.SetRow(captionLabel, 0);
                Grid.SetColumn(captionLabel, 1);
                // Dynamic resources here let text color and size follow theme changes on cells
                // already built.
                captionLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Primary");
                captionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Medium");
                grid.Children.Add(captionLabel);

                var descriptionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(IStopListElementViewModel.Description));
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Secondary");
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Small");
                grid.Children.Add(descriptionLabel);

                var stationTypeImage = new SvgCachedImage
                {
                    HeightRequest = (double)this.GetResource("Dimension.Icon.Square.Large"),
                    WidthRequest = (double)this.GetResource("Dimension.Icon.Square.Large"),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    CacheKeyFactory = (ICacheKeyFactory)this.GetResource("GlobalCacheKeyFactory"),
                };
                Grid.SetRow(stationTypeImage, 0);
                Grid.SetColumn(stationTypeImage, 2);
                Grid.SetRowSpan(stationTypeImage, 2);
                stationTypeImage.SetBinding(CachedImage.SourceProperty, nameof(IStopListElementViewModel.StationTypeImageSource), BindingMode.OneWay);
                grid.Children.Add(stationTypeImage);

                // The menu icon is the same on every row, so its source comes from an embedded SVG
                // instead of a binding; its tint is read once, so unlike the caption color it does
                // not follow later color changes.
                var burgerImageResource = new ImageResourceExtension
                {
                    Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-hamburger.svg",
                    TintColor = (Color)this.GetResource("Color.Text.Primary"),
                    ResourceType = ImageResourceExtension.ImageResourceType.Svg,
                };

                var burgerImage = new SvgCachedImage
                {
                    HeightRequest = (double)this.GetResource("Dimension.Icon.Square.Small"),
                    WidthRequest = (double)this.GetResource("Dimension.Icon.Square.Small"),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(burgerImage, 0);
                Grid.SetColumn(burgerImage, 3);
                Grid.SetRowSpan(burgerImage, 2);
                // The extension is used in code rather than in XAML, so ProvideValue is called
                // directly to turn it into an ImageSource.
                burgerImage.Source = (ImageSource)burgerImageResource.ProvideValue(null);
                burgerImage.DownsampleToViewSize = true;
                burgerImage.CacheKeyFactory = (ICacheKeyFactory)this.GetResource("GlobalCacheKeyFactory");
                grid.Children.Add(burgerImage);

                // The grid becomes the cell's content and the returned cell is what the list shows
                // for the item.
                cell.View = grid;
                return cell;
            });
        }

        /// <summary>
        /// EN: Looks up a resource in the resources of this view or of the application.
        /// DE: Sucht eine Ressource in den Ressourcen dieser Ansicht oder der Anwendung.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The resource value.</returns>
        private object GetResource(string key)
        {
            // Resources can be null when the view has no local dictionary; checking it first lets
            // a key defined on this view override the application-wide value.
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the application resources; when the key is missing there too, the
            // dictionary indexer throws KeyNotFoundException.
            return Application.Current.Resources[key];
        }
    }
}
