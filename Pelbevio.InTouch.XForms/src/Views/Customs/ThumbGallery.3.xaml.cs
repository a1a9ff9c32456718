/*
 * Builds, in code, the view for one gallery thumbnail: a cached image, a translucent busy overlay
 * while the item is not synced, and a remove button pinned top-right. Bindings without a source
 * resolve against each item's binding context. Size, overlay visibility and the remove parameter
 * bind to the gallery itself. Resource lookups try the gallery's own dictionary before the
 * application's.
 */
using FFImageLoading.Forms;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThumbGallery : Grid
    {
        public ThumbGallery()
        {
            InitializeComponent();
        }

        private object LoadThumbTemplate()
        {
            var itemGrid = new Grid();
            // Passing the templated parent's BindingContext down lets the sourceless bindings
            // below ("Thumbnail", "IsSynced", "RemoveAttachmentCommand") resolve per item.
            itemGrid.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

            var thumbnail = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                ErrorPlaceholder = CreateTintedSvgImage("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-broken-document.svg", "Color.Grey.Light"),
                CacheKeyFactory = (ICacheKeyFactory)FindStaticResource("GlobalCacheKeyFactory")
            };
            // With source: this, every thumbnail takes its size from the gallery's
            // ThumbHeightRequest and ThumbWidthRequest, not from the item.
            thumbnail.SetBinding(VisualElement.HeightRequestProperty, new Binding("ThumbHeightRequest", BindingMode.OneWay, source: this));
            thumbnail.SetBinding(VisualElement.WidthRequestProperty, new Binding("ThumbWidthRequest", BindingMode.OneWay, source: this));
            thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("Thumbnail", BindingMode.OneWay));
            itemGrid.Children.Add(thumbnail);

            var syncIndicator = new ActivityIndicator
            {
                InputTransparent = true,
                Color = (Color)FindStaticResource("Color.Accent"),
                BackgroundColor = Color.DimGray,
                Opacity = 0.75,
                IsRunning = true
            };
            // The inverse converter shows the spinner only while IsSynced is false.
            syncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSynced", BindingMode.OneWay, (IValueConverter)FindStaticResource("InverseBooleanConverter")));

            var syncView = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = syncIndicator
            };
            // This outer gate uses the gallery's ShowSync, so the overlay appears only when
            // ShowSync is true and the item is unsynced.
            syncView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSync", BindingMode.OneWay, source: this));
            itemGrid.Children.Add(syncView);

            // One small-icon dimension sizes both the button and its image, so the image fills the
            // button exactly.
            var iconSize = (double)FindStaticResource("Dimension.Icon.Square.Small");
            var removeButton = new CustomButton
            {
                ImageSource = CreateTintedSvgImage("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-minus-regular.svg", "Color.Accent"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = iconSize,
                HeightRequest = iconSize
            };
            removeButton.SetValue(CustomButton.ImageHorizontalOptionsProperty, LayoutOptions.Center);
            removeButton.SetValue(CustomButton.ImageVerticalOptionsProperty, LayoutOptions.Center);
            removeButton.ImageWidthRequest = iconSize;
            removeButton.ImageHeightRequest = iconSize;
            removeButton.SetBinding(CustomButton.CommandProperty, new Binding("RemoveAttachmentCommand", BindingMode.OneWay));
            // The command comes from the item, but its parameter is the gallery's Thumbs value.
            removeButton.SetBinding(CustomButton.CommandParameterProperty, new Binding("Thumbs", BindingMode.OneWay, source: this));
            itemGrid.Children.Add(removeButton);

            return itemGrid;
        }

        private ImageSource CreateTintedSvgImage(string source, string tintColorKey)
        {
            var imageResource = new ImageResourceExtension
            {
                Source = source,
                TintColor = (Color)FindStaticResource(tintColorKey),
                ResourceType = ImageResourceExtension.ImageResourceType.Svg
            };

            // ProvideValue is called with a null service provider, and the "as" cast yields null
            // if the result is not an ImageSource.
            return ((IMarkupExtension)imageResource).ProvideValue(null) as ImageSource;
        }

        private object FindStaticResource(string key)
        {
            // The gallery's own Resources win, so a key defined locally overrides the
            // application-wide value of the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
