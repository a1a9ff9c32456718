/*
 * Builds in code the visual tree for a file thumbnail: an outer grid that takes its data from the
 * templated parent, holding a centred grid with a tinted document icon and three labels for the
 * file's name, extension and size. Static resources come from FindStaticResource, which walks
 * parentValues in order, then falls back to the application's resources. All four children of
 * contentGrid are added without a row or column, so they share one cell and overlap, kept apart
 * only by their start, centre and end alignments.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    public partial class ThumbGallery : Grid
    {
        private sealed partial class FileThumbTemplate
        {
            /// <summary>
            /// Each call builds a new tree. The six FindStaticResource lookups below throw if any
            /// key is missing, so every key must resolve before a thumbnail can be created.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var outerGrid = new Grid();
                // The TemplateBinding gives this grid the templated parent's BindingContext, so
                // the "FileName" and "FileByteCount" paths resolve against that item.
                outerGrid.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

                var contentGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                };

                // The extension is evaluated right away with a null service provider, and its
                // result is cast straight to ImageSource.
                var documentIcon = new ImageResourceExtension
                {
                    Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-document.svg",
                    TintColor = (Color)FindStaticResource("Color.Grey.Light"),
                    ResourceType = ImageResourceExtension.ImageResourceType.Resource,
                };

                var documentImage = new CachedImage
                {
                    Source = (ImageSource)((IMarkupExtension)documentIcon).ProvideValue(null),
                    DownsampleToViewSize = true,
                    CacheKeyFactory = (ICacheKeyFactory)FindStaticResource("GlobalCacheKeyFactory"),
                };
                contentGrid.Children.Add(documentImage);

                var fileNameLabel = new Label();
                // The string "30" is passed as the converter parameter to TextToTruncateText.
                fileNameLabel.SetBinding(
                    Label.TextProperty,
                    new Binding("FileName", BindingMode.OneWay, (IValueConverter)FindStaticResource("TextToTruncateText"), "30"));
                fileNameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
                // Start alignment puts the name at the top of the shared cell, above the centred
                // extension label.
                fileNameLabel.VerticalTextAlignment = TextAlignment.Start;
                fileNameLabel.HorizontalTextAlignment = TextAlignment.Center;
                contentGrid.Children.Add(fileNameLabel);

                var fileExtensionLabel = new Label();
                fileExtensionLabel.SetBinding(
                    Label.TextProperty,
                    new Binding("FileName", BindingMode.OneWay, (IValueConverter)FindStaticResource("FileNameToFileExtension")));
                fileExtensionLabel.TextColor = (Color)FindStaticResource("Color.Accent");
                fileExtensionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
                fileExtensionLabel.HorizontalOptions = LayoutOptions.Center;
                fileExtensionLabel.VerticalOptions = LayoutOptions.Center;
                contentGrid.Children.Add(fileExtensionLabel);

                var fileSizeLabel = new Label();
                fileSizeLabel.SetBinding(
                    Label.TextProperty,
                    new Binding("FileByteCount", BindingMode.OneWay, (IValueConverter)FindStaticResource("ByteCountToFileSize")));
                fileSizeLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
                // End alignment puts the size at the bottom of the shared cell.
                fileSizeLabel.VerticalTextAlignment = TextAlignment.End;
                fileSizeLabel.HorizontalTextAlignment = TextAlignment.Center;
                contentGrid.Children.Add(fileSizeLabel);

                outerGrid.Children.Add(contentGrid);
                return outerGrid;
            }

            private object FindStaticResource(string key)
            {
                // The first parent that holds the key wins, so earlier entries shadow later ones.
                // A VisualElement is checked through its Resources, and a ResourceDictionary
                // directly.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                        {
                            return elementValue;
                        }

                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                        {
                            return dictionaryValue;
                        }
                    }
                }

                // The application's resources are checked only when no parent entry has the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                // The missing key is reported instead of returning null, since callers cast the
                // result straight away.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
