/*
 * Builds in code the list cell for one tour stop. It is an ExtendedViewCell holding a grid with a
 * status icon, a caption above a description, and a station type icon. LoadDataTemplate binds
 * these views to StatusImageSource, Caption, Description and StationTypeImageSource on the cell's
 * binding context. Padding, sizes and the image cache key factory are read once through
 * GetResource. Colors and font sizes are dynamic resources, so they follow later changes to those
 * keys.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class TourView : ContentView
    {
        private sealed class StopCellTemplate
        {
            /// <summary>
            /// Kept so GetResource can look in this view's own dictionary before the application's.
            /// </summary>
            private readonly TourView owner;

            public StopCellTemplate(TourView owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Each call builds a new cell and a new view tree, so no view instance is shared
            /// between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ExtendedViewCell();
                cell.SetDynamicResource(ExtendedViewCell.HighlightColorProperty, "Color.List.Cell.Highlighted");

                var grid = new Grid
                {
                    Padding = this.GetResource<Thickness>("Padding.ListView.ItemTemplate"),
                    RowSpacing = 0,
                };

                // Three columns: a fixed square for the status icon, a star column that takes all
                // remaining width for the texts, and a fixed square for the station type icon.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = this.GetResource<GridLength>("Dimension.GridLength.Image.Square"),
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*"),
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = this.GetResource<GridLength>("Dimension.GridLength.Image.StationType.Square"),
                });
                // Both rows size to content, caption over description; the two icons span both
                // rows.
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"),
                });
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"),
                });

                var statusImage = new SvgCachedImage
                {
                    HeightRequest = this.GetResource<double>("Dimension.Icon.Square.Medium"),
                    WidthRequest = this.GetResource<double>("Dimension.Icon.Square.Medium"),
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                };
                Grid.SetRow(statusImage, 0);
                Grid.SetColumn(statusImage, 0);
                // Spanning both Auto rows with Center vertical options keeps the icon centered
                // against the whole text block.
                Grid.SetRowSpan(statusImage, 2);
                statusImage.SetBinding(CachedImage.SourceProperty, new Binding("StatusImageSource", BindingMode.OneWay));
                // Both images take their cache key factory from the same resource key.
                statusImage.CacheKeyFactory = this.GetResource<ICacheKeyFactory>("GlobalCacheKeyFactory");
                grid.Children.Add(statusImage);

                // Tail truncation keeps the caption on one line.
                var captionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                captionLabel.SetBinding(Label.TextProperty, new Binding("Caption"));
                Grid.SetRow(captionLabel, 0);
                Grid.SetColumn(captionLabel, 1);
                captionLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Primary");
                captionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Medium");
                grid.Children.Add(captionLabel);

                // Word wrap lets the description use several lines, and its Auto row grows with
                // it.
                var descriptionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Secondary");
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.MediumSmall");
                grid.Children.Add(descriptionLabel);

                var stationTypeImage = new SvgCachedImage
                {
                    HeightRequest = this.GetResource<double>("Dimension.Icon.Square.Large"),
                    WidthRequest = this.GetResource<double>("Dimension.Icon.Square.Large"),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                };
                Grid.SetRow(stationTypeImage, 0);
                Grid.SetColumn(stationTypeImage, 2);
                Grid.SetRowSpan(stationTypeImage, 2);
                stationTypeImage.SetBinding(CachedImage.SourceProperty, new Binding("StationTypeImageSource", BindingMode.OneWay));
                stationTypeImage.CacheKeyFactory = this.GetResource<ICacheKeyFactory>("GlobalCacheKeyFactory");
                grid.Children.Add(stationTypeImage);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Looks in the owner's resources first, then falls back to
            /// Application.Current.Resources when the owner or its dictionary is null or lacks the
            /// key. The cast unboxes exactly, so a key read as double must hold a double: a boxed
            /// int 24 throws InvalidCastException rather than converting to 24.0.
            /// </summary>
            private T GetResource<T>(string key)
            {
                if (this.owner != null && this.owner.Resources != null && this.owner.Resources.TryGetValue(key, out var value))
                {
                    return (T)value;
                }

                return (T)Application.Current.Resources[key];
            }
        }
    }
}
