/*
 * XAML markup extension that scales a font size by the square root of how far the screen's longer
 * side, in device-independent units, exceeds 640, and never shrinks it.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Extensions
{
   [ContentProperty(nameof(FontSize))]
   internal sealed class FontSizeExtension : IMarkupExtension
   {
      private const double StandardSize = 640d;

      static FontSizeExtension()
      {
         // Ratio starts at zero, so this branch runs when the type is first used.
         if (Ratio <= 0d)
         {
            double width = 1d;
            double height = 1d;

            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
               width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
               height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            }

            // Example: a long side of 1280 gives sqrt(2) ≈ 1.414, while 480 gives sqrt(0.75),
            // which is clamped up to 1. On an unknown platform width and height stay 1, so Ratio
            // is 1.
            Ratio = Math.Max(1d, Math.Sqrt(Math.Max(width, height) / StandardSize));
         }
      }

      public double FontSize { get; set; }

      private static double Ratio { get; }

      public object ProvideValue(IServiceProvider serviceProvider)
      {
         // Rounded to two decimals, e.g. 14 × 1.414 gives 19.8.
         return Math.Round(Ratio * FontSize, 2);
      }
   }
}
