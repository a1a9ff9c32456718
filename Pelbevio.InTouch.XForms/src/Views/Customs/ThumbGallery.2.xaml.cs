/*
 * Partial part of the ThumbGallery grid that builds the item template for its thumbnails. Each
 * item becomes a grid holding one cached image whose source is bound to the item's Thumbnail,
 * while its size follows the gallery's own ThumbHeightRequest and ThumbWidthRequest.
 */
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThumbGallery : Grid
    {
        private DataTemplate CreateThumbnailTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Thumbnail below is resolved against this BindingContext, which is taken from the
                // templated parent.
                grid.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext"));

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                };
                // The source is the gallery itself rather than the item, so every thumbnail
                // resizes together when the gallery's thumb size changes.
                image.SetBinding(HeightRequestProperty, new Binding("ThumbHeightRequest", BindingMode.OneWay, source: this));
                image.SetBinding(WidthRequestProperty, new Binding("ThumbWidthRequest", BindingMode.OneWay, source: this));
                // Decodes the image at the requested view size rather than at full resolution.
                image.DownsampleToViewSize = true;

                var errorPlaceholder = new ImageResourceExtension
                {
                    Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-broken-document.svg",
                    TintColor = (Color)Application.Current.Resources["Color.Grey.Light"],
                    ResourceType = ImageResourceExtension.ImageResourceType.Svg,
                };
                // The markup extension is run in code, since there is no XAML context here.
                image.ErrorPlaceholder = (ImageSource)((IMarkupExtension)errorPlaceholder).ProvideValue(null);

                image.SetBinding(CachedImage.SourceProperty, new Binding("Thumbnail", BindingMode.OneWay));
                // The Application.Current.Resources lookup throws if no resource with this key
                // exists.
                image.CacheKeyFactory = (ICacheKeyFactory)Application.Current.Resources["GlobalCacheKeyFactory"];

                grid.Children.Add(image);
                return grid;
            });
        }
    }
}
