/*
 * Replaces a null or empty signature bitmap with one shared placeholder image, so the signature
 * area always binds to a bitmap. A non-empty bitmap is passed through unchanged.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.XForms.Utils.Converters;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    internal sealed class SignatureBackgroundImageConverter : GenericValueConverter<SmartBitmap, SmartBitmap>
    {
        /// <summary>
        /// A static readonly field, so the embedded PNG is loaded once for the type and every
        /// instance and binding reuses it.
        /// </summary>
        private static readonly SmartBitmap placeholder = new SmartBitmap(ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.signature_Horizontal.png"));

        protected override SmartBitmap Convert(SmartBitmap value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null bitmap and one that reports IsEmpty both count as no signature.
            if (value is null || value.IsEmpty)
            {
                return placeholder;
            }

            return value;
        }

        protected override SmartBitmap ConvertBack(SmartBitmap value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
