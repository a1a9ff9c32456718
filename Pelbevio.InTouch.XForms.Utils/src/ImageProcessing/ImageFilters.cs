/*
 * Builds SkiaSharp color filters for brightness, contrast, saturation, channel balance and a
 * tone-curve table. Each builder passes its level through Remap with a source range of 0 to 1000.
 * LineColorThreshold is the byte cutoff HoughTransform uses to decide which pixels vote.
 */
using SkiaSharp;
using System;
using Xamarin.Forms.Internals;
using static Pelbevio.InTouch.XForms.Utils.Extensions.Extensions;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
  /// <summary>
  /// Defines a set of image filters.
  /// </summary>
  public static class ImageFilters
  {
    public const int LineColorThreshold = 20;

    public static SKColorFilter CreatePaperFilter(double level)
    {
      var table = new byte[256];
      // The band between thresholdLow and thresholdHigh stays unchanged. Values below it are
      // darkened and values above it brightened by deltas from Remap, with each result clamped to
      // 0..255.
      var thresholdHigh = (float)Remap(level, 0, 1000, 256, 128);
      var thresholdLow = (float)Remap(level, 0, 1000, 0, 127);

      for (var i = 0; i < 256; ++i)
      {
        if (i < thresholdLow)
        {
          var delta = Remap(i, 0, 255, 50, 10);
          table[i] = (byte)NumericExtensions.Clamp(i - delta, 0, 255);
        }
        else if (i > thresholdHigh)
        {
          var delta = Remap(i, 0, 255, 10, 50);
          table[i] = (byte)NumericExtensions.Clamp(i + delta, 0, 255);
        }
        else
        {
          table[i] = (byte)i;
        }
      }

      return SKColorFilter.CreateTable(table);
    }

    public static SKColorFilter CreateBrightnessFilter(double level)
    {
      var coefficient = (float)Remap(level, 0, 1000, -1, 1);

      // Adds the coefficient in the offset column to red, green and blue; alpha passes through.
      return SKColorFilter.CreateColorMatrix(new float[] {
        1, 0, 0, 0, coefficient,
        0, 1, 0, 0, coefficient,
        0, 0, 1, 0, coefficient,
        0, 0, 0, 1, 0
      });
    }

    public static SKColorFilter CreateContrastFilter(double level)
    {
      var coefficient = (float)Remap(level, 0, 1000, -1, 1);

      return SKColorFilter.CreateHighContrast(
        new SKHighContrastConfig
        {
          Contrast = coefficient,
          Grayscale = false,
          InvertStyle = SKHighContrastConfigInvertStyle.NoInvert
        });
    }

    public static SKColorFilter CreateSaturationFilter(double level)
    {
      var coefficient = (float)Remap(level, 0, 1000, 0, 2);
      // These weights make the matrix the identity at coefficient 1. At coefficient 0 they map
      // every channel to the same weighted sum of R, G and B, giving gray, and values above 1 push
      // the channels apart.
      var invSa = (1 - coefficient) * 0.3086f;
      var invSat = (1 - coefficient) * 0.6094f;
      var invSaf = (1 - coefficient) * 0.0820f;

      return SKColorFilter.CreateColorMatrix(new float[] {
        invSa + coefficient, invSat,              invSaf,              0, 0,
        invSa,               invSat + coefficient, invSaf,              0, 0,
        invSa,               invSat,              invSaf + coefficient, 0, 0,
        0,                    0,                    0,                    1, 0
      });
    }

    public static SKColorFilter CreateBalanceFilter(double redLevel, double greenLevel, double blueLevel)
    {
      var redCoefficient = (float)Remap(redLevel, 0, 1000, 0, 2);
      var greenCoefficient = (float)Remap(greenLevel, 0, 1000, 0, 2);
      var blueCoefficient = (float)Remap(blueLevel, 0, 1000, 0, 2);
      // The coefficients are divided by the largest absolute one, so the strongest channel gets
      // gain 1; e.g. 1.5, 1 and 0.5 become 1, 0.67 and 0.33. The zero check avoids dividing by
      // zero when all three are 0.
      var sum = Math.Max(Math.Max(Math.Abs(redCoefficient), Math.Abs(greenCoefficient)), Math.Abs(blueCoefficient));
      if (sum == 0)
      {
        sum = 1;
      }

      return SKColorFilter.CreateColorMatrix(new float[] {
        redCoefficient/sum, 0, 0, 0, 0,
        0, greenCoefficient/sum, 0, 0, 0,
        0, 0, blueCoefficient/sum, 0, 0,
        0, 0, 0, 1, 0
      });
    }
  }
}
