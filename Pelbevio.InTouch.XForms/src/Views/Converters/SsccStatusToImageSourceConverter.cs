/*
 * Maps each status value to an embedded SVG icon and a tint colour looked up by key in the
 * application resources. It then builds the image through the base class's GetImageSource. Each
 * case picks one icon name and one colour key, and passes white as the fallback value for the
 * lookup.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    internal sealed class SsccStatusToImageSourceConverter : ToImageSourceConverter<StatusType>
    {
        protected override ImageSource Convert(StatusType value, Type targetType, object parameter, CultureInfo culture)
        {
            // These start values matter for any status outside the five cases below. The source
            // stays empty, so GetImageSource returns null and the binding gets no image.
            string source = string.Empty;
            Color tintColor = default;

            switch (value)
            {
                case StatusType.Possible:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-exclamation-mark.svg";
                    // Application.Current must exist when Convert runs, because every case reads
                    // its Resources dictionary.
                    tintColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Warning", Color.White);
                    break;
                case StatusType.Positive:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-check-regular.svg";
                    tintColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Positive", Color.White);
                    break;
                case StatusType.Negative:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-outlined-regular.svg";
                    // Negative and Processing use the same colour key and differ only in their
                    // icon.
                    tintColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Indication", Color.White);
                    break;
                case StatusType.Processing:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-left-regular.svg";
                    tintColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Indication", Color.White);
                    break;
                case StatusType.Unknown:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle.svg";
                    tintColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Neutral", Color.White);
                    break;
            }

            // The resource type is set to Svg explicitly because GetImageSource defaults to Png,
            // which would not match these resource names.
            return GetImageSource(source, tintColor, resourceType: ImageResourceExtension.ImageResourceType.Svg);
        }

        protected override StatusType ConvertBack(ImageSource value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
