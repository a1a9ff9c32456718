/*
 * Builds, in code, the view for one attachment: a document icon tinted with the disabled text
 * color, the attachment's file name shortened by a converter, and a centered download button bound
 * to a command. LoadAttachmentTemplate stacks these three children in one Grid that takes its
 * BindingContext from its templated parent. Every color, size and shared service it uses comes
 * from FindResource, which looks in the control's own resources first and then in the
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

        private object LoadAttachmentTemplate()
        {
            var grid = new Grid();
            // The FileName and DownloadAttachmentCommand bindings below resolve against this
            // inherited context, so they depend on the grid being used inside a control template.
            grid.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

            var documentIcon = new ImageResourceExtension
            {
                Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-document.svg",
                TintColor = (Color)FindResource("Color.Text.Disabled"),
                ResourceType = ImageResourceExtension.ImageResourceType.Svg
            };
            var documentImage = new CachedImage
            {
                Source = (ImageSource)((IMarkupExtension)documentIcon).ProvideValue(null),
                DownsampleToViewSize = true,
                CacheKeyFactory = (ICacheKeyFactory)FindResource("GlobalCacheKeyFactory")
            };
            grid.Children.Add(documentImage);

            var fileNameLabel = new Label();
            fileNameLabel.SetBinding(
                Label.TextProperty,
                new Binding("FileName", BindingMode.OneWay, (IValueConverter)FindResource("TextToTruncateText"), "30"));
            // Dynamic resources follow later changes to these entries, unlike the one-time
            // FindResource lookups elsewhere.
            fileNameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
            fileNameLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Disabled");
            fileNameLabel.VerticalTextAlignment = TextAlignment.Center;
            fileNameLabel.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(fileNameLabel);

            var arrowIcon = new ImageResourceExtension
            {
                Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-down-regular.svg",
                TintColor = (Color)FindResource("Color.Accent"),
                ResourceType = ImageResourceExtension.ImageResourceType.Svg
            };
            var downloadButton = new CustomButton();
            downloadButton.ImageSource = (ImageSource)((IMarkupExtension)arrowIcon).ProvideValue(null);
            downloadButton.HorizontalOptions = LayoutOptions.Center;
            downloadButton.VerticalOptions = LayoutOptions.Center;
            downloadButton.SetValue(CustomButton.ImageHorizontalOptionsProperty, LayoutOptions.Center);
            downloadButton.SetValue(CustomButton.ImageVerticalOptionsProperty, LayoutOptions.Center);
            // The casts require these resources to hold doubles; any other type throws here.
            downloadButton.WidthRequest = (double)FindResource("Dimension.Icon.Square.Large");
            downloadButton.HeightRequest = (double)FindResource("Dimension.Icon.Square.Large");
            downloadButton.ImageWidthRequest = (double)FindResource("Dimension.Icon.Square.Small");
            downloadButton.ImageHeightRequest = (double)FindResource("Dimension.Icon.Square.Small");
            downloadButton.SetBinding(CustomButton.CommandProperty, new Binding("DownloadAttachmentCommand", BindingMode.OneWay));
            grid.Children.Add(downloadButton);

            return grid;
        }

        private object FindResource(string key)
        {
            // A key in the control's own dictionary shadows the same key at application level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The ResourceDictionary indexer throws KeyNotFoundException if the key is missing
            // here too.
            return Application.Current.Resources[key];
        }
    }
}
