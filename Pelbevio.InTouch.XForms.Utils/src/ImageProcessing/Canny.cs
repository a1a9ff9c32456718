/*
 * Turns an 8-bit grayscale bitmap into a black-and-white edge map in place. Process stores the
 * source, allocates per-pixel float buffers and copies the luminance. It smooths the luminance
 * with a Gaussian, differentiates it in x and y, and keeps only gradient magnitudes that are local
 * maxima across the edge direction. The mean of the kept magnitudes can set both hysteresis
 * thresholds, and hysteresis then traces edges from strong pixels into weaker neighbours, reusing
 * the luminance buffer as its output. WriteEdges paints the traced pixels white and the rest black
 * into the same bitmap that GetResult returns.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;
using System;
using static System.Math;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
  /// <summary>
  /// Performs the Canny operator on a given bitmaps
  /// </summary>
  public sealed class Canny : FilterBase, IFilter<SKBitmap, SKBitmap>
  {
    /// <summary>
    /// When true, Process overwrites LowThreshold and HighThreshold using the mean edge magnitude
    /// together with SigmaLow and SigmaHigh.
    /// </summary>
    public bool AutoSetting { get; set; } = true;

    public float SigmaLow { get; set; } = .33f;

    public float SigmaHigh { get; set; } = .6f;

    public float LowThreshold { get; set; } = 1.0f;

    public float HighThreshold { get; set; } = 5.0f;

    public float GaussianKernelRadius { get; set; } = 2.0f;

    public int GaussianKernelWidth { get; set; } = 4;

    /// <summary>
    /// The caller's bitmap: Process reads it and later overwrites its pixels, so the result is this
    /// same object.
    /// </summary>
    private SKBitmap bitmap;

    /// <summary>
    /// Holds the luminance until hysteresis clears it, then holds the traced edge magnitudes, where
    /// zero means not an edge or not yet visited.
    /// </summary>
    private float[] data;

    private int height;
    private float[] magnitude;
    /// <summary>
    /// Set to the mean magnitude of the pixels kept by non-maximal suppression, not a statistical
    /// median.
    /// </summary>
    private float median;
    private int picSize;
    private int width;
    private float[] xConv;
    private float[] xGradient;
    private float[] yConv;
    private float[] yGradient;

    /// <inheritdoc/>
    public void Process(SKBitmap source)
    {
      bitmap = source;

      width = bitmap.Width;
      height = bitmap.Height;
      picSize = width * height;

      // Every buffer is reallocated on each call, so one instance can process bitmaps of differing
      // sizes one after another.
      Init();
      ReadLuminance();
      ComputeGradients(GaussianKernelRadius, GaussianKernelWidth);

      if (AutoSetting)
      {
        // Example: a mean of 10 with the default sigmas gives a low threshold of 6.7 and a high
        // threshold of 16.
        LowThreshold = Max(0f, (1 - SigmaLow) * median);
        HighThreshold = Max(0f, (1 + SigmaHigh) * median);
      }

      // Must run after ComputeGradients, which fills magnitude and the mean.
      PerformHysteresis(LowThreshold, HighThreshold);
      WriteEdges();
    }

    /// <inheritdoc/>
    public void Process(object source)
    {
      Process(source as SKBitmap);
    }

    /// <inheritdoc/>
    public SKBitmap GetResult()
    {
      return bitmap;
    }

    /// <inheritdoc/>
    object IFilter.GetResult()
    {
      return GetResult();
    }

    /// <summary>
    /// Called when instance should be disposed.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (IsDisposed)
        return;

      if (disposing)
      {
        // Only the reference is dropped; the bitmap belongs to the caller and is not disposed
        // here.
        bitmap = null;
      }

      base.Dispose(disposing);
    }

    private static float Hypot(float x, float y)
    {
      return (float)Sqrt((x * x) + (y * y));
    }

    private static float Gaussian(float x, float sigma)
    {
      return (float)Exp(-(x * x) / (2f * sigma * sigma));
    }

    private void Init()
    {
      median = 0;

      data = new float[picSize];
      magnitude = new float[picSize];
      xConv = new float[picSize];
      yConv = new float[picSize];
      xGradient = new float[picSize];
      yGradient = new float[picSize];
    }

    private void ReadLuminance()
    {
      for (var y = 0; y < height; y++)
      {
        for (var x = 0; x < width; x++)
        {
          // GetAddr8 reads one byte per pixel, so the source is expected to be a
          // one-byte-per-pixel format such as Gray8 or Alpha8.
          data[(y * width) + x] = bitmap.GetAddr8(x, y);
        }
      }
    }

    private void ComputeGradients(float kernelRadius, int kernelWidth)
    {
      // generate the gaussian convolution masks

      var kernel = new float[kernelWidth];
      var diffKernel = new float[kernelWidth];
      var kwidth = 0;

      for (kwidth = 0; kwidth < kernelWidth; kwidth++)
      {
        var g1 = Gaussian(kwidth, kernelRadius);
        var g2 = Gaussian(kwidth - 0.5f, kernelRadius);
        var g3 = Gaussian(kwidth + 0.5f, kernelRadius);

        // Each kernel entry averages the Gaussian at k - 0.5, k and k + 0.5, then divides by 2πσ².
        // diffKernel holds the change across that one-pixel span, g(k+0.5) - g(k-0.5), and serves
        // as the derivative mask.
        kernel[kwidth] = (g1 + g2 + g3) / 3f / (2f * (float)PI * kernelRadius * kernelRadius);
        diffKernel[kwidth] = g3 - g2;
      }

      // convolution

      var initX = kwidth - 1;
      // After the loop, kwidth equals kernelWidth, so convolution skips kernelWidth - 1 pixels on
      // every side where the mask would fall off the image; initY and maxY are row offsets (row
      // times width). With a width of 4 this leaves 3-pixel borders.
      var maxX = width - (kwidth - 1);
      var initY = width * (kwidth - 1);
      var maxY = width * (height - (kwidth - 1));

      // perform convolution in x and y directions

      for (var x = initX; x < maxX; x++)
      {
        var index = initY;

        while (index < maxY)
        {
          // sumX smooths along the row and sumY down the column with the same symmetric mask;
          // yOffset steps by whole rows.
          var sumX = data[x + index] * kernel[0];
          var sumY = sumX;
          var xOffset = 1;
          var yOffset = width;

          while (xOffset < kwidth)
          {
            sumY += kernel[xOffset] * (data[x - yOffset + index] + data[x + yOffset + index]);
            sumX += kernel[xOffset] * (data[x - xOffset + index] + data[x + xOffset + index]);

            yOffset += width;
            ++xOffset;
          }

          yConv[x + index] = sumY;
          xConv[x + index] = sumX;

          index += width;
        }
      }

      for (var x = initX; x < maxX; x++)
      {
        var index = initY;

        while (index < maxY)
        {
          float sum = 0;
          var loc = x + index;

          // xGradient differentiates the vertically smoothed values along the row, so it responds
          // to horizontal change.
          for (var i = 1; i < kwidth; i++)
            sum += diffKernel[i] * (yConv[loc - i] - yConv[loc + i]);

          xGradient[loc] = sum;
          index += width;
        }
      }

      for (var x = kwidth; x < width - kwidth; x++)
      {
        var index = initY;
        while (index < maxY)
        {
          float sum = 0;
          var loc = x + index;
          var yOffset = width;

          for (var i = 1; i < kwidth; i++)
          {
            // yGradient differentiates the horizontally smoothed values down the column, so it
            // responds to vertical change.
            sum += diffKernel[i] * (xConv[loc - yOffset] - xConv[loc + yOffset]);
            yOffset += width;
          }

          yGradient[loc] = sum;
          index += width;
        }
      }

      // non-maximal suppression

      float magnitudeSum = 0;
      float edgeCount = 0;

      // the gradients are only defined kwidth pixels away from every side
      initX = kwidth;
      // Border pixels never receive a magnitude, so they stay zero and hysteresis cannot start a
      // trace from them.
      maxX = width - kwidth;
      initY = width * kwidth;
      maxY = width * (height - kwidth);
      for (var x = initX; x < maxX; x++)
      {
        var index = initY;
        while (index < maxY)
        {
          var loc = x + index;
          // Neighbour indices: m is the row above and p the row below, mm and pp are left and
          // right, mp and pm are above-left and above-right, and mpp and ppp are below-left and
          // below-right.
          var mIndex = loc - width;
          var pIndex = loc + width;
          var mmIndex = loc - 1;
          var ppIndex = loc + 1;
          var mpIndex = mIndex - 1;
          var pmIndex = mIndex + 1;
          var mppIndex = pIndex - 1;
          var pppIndex = pIndex + 1;

          var xGradientValue = xGradient[loc];
          var yGradientValue = yGradient[loc];
          var sMagnitude = Hypot(xGradientValue, yGradientValue);

          var fMag1 = Hypot(xGradient[mIndex], yGradient[mIndex]);
          var fMag2 = Hypot(xGradient[pIndex], yGradient[pIndex]);
          var fMag3 = Hypot(xGradient[mmIndex], yGradient[mmIndex]);
          var fMag4 = Hypot(xGradient[ppIndex], yGradient[ppIndex]);
          var fMag5 = Hypot(xGradient[mpIndex], yGradient[mpIndex]);
          var fMag6 = Hypot(xGradient[pmIndex], yGradient[pmIndex]);
          var fMag7 = Hypot(xGradient[mppIndex], yGradient[mppIndex]);
          var fMag8 = Hypot(xGradient[pppIndex], yGradient[pppIndex]);

          // The sign of xGradient·yGradient picks the diagonal the gradient runs along, and the
          // larger component picks whether the horizontal or the vertical neighbours weigh more.
          // The pixel's magnitude is compared, cross-multiplied, with magnitudes interpolated from
          // the neighbours on each side along the gradient. It survives only if it is at least one
          // side and strictly greater than the other, so a flat ridge two pixels wide keeps just
          // one of them.
          if (xGradientValue * yGradientValue <= (float)0 ?
            Abs(xGradientValue) >= Abs(yGradientValue) ?
            (Abs(xGradientValue * sMagnitude) >= Abs(yGradientValue * fMag6 - (xGradientValue + yGradientValue) * fMag4)
               && Abs(xGradientValue * sMagnitude) > Abs(yGradientValue * fMag7 - (xGradientValue + yGradientValue) * fMag3))
            : (Abs(yGradientValue * sMagnitude) >= Abs(xGradientValue * fMag6 - (yGradientValue + xGradientValue) * fMag1)
                 && Abs(yGradientValue * sMagnitude) > Abs(xGradientValue * fMag7 - (yGradientValue + xGradientValue) * fMag2))
            : Abs(xGradientValue) >= Abs(yGradientValue) ?
             (Abs(xGradientValue * sMagnitude) >= Abs(yGradientValue * fMag8 + (xGradientValue - yGradientValue) * fMag4)
              && Abs(xGradientValue * sMagnitude) > Abs(yGradientValue * fMag5 + (xGradientValue - yGradientValue) * fMag3))
             : (Abs(yGradientValue * sMagnitude) >= Abs(xGradientValue * fMag8 + (yGradientValue - xGradientValue) * fMag2)
                && Abs(yGradientValue * sMagnitude) > Abs(xGradientValue * fMag5 + (yGradientValue - xGradientValue) * fMag1)))
          {
            magnitude[loc] = sMagnitude;
            // NOTE: The orientation of the edge is not employed by this
            // implementation. It is a simple matter to compute it at
            // this point as: Math.Atan2(xGradient, yGradient);
            magnitudeSum += sMagnitude;
            // Kept pixels are summed and counted to give the mean used by AutoSetting.
            edgeCount++;
          }
          else
          {
            magnitude[loc] = 0;
          }

          index += width;
        }
      }

      // This is the average magnitude of the kept pixels, e.g. three pixels with 4, 6 and 11 give
      // 7.
      median = magnitudeSum / edgeCount;
    }

    /// <summary>
    /// Only pixels at or above high can start a trace, and pixels that an earlier trace already
    /// marked with a non-zero value are skipped.
    /// </summary>
    private void PerformHysteresis(float low, float high)
    {
      Array.Clear(data, 0, data.Length); // initialize array to zero

      var offset = 0;

      for (var y = 0; y < height; y++)
      {
        for (var x = 0; x < width; x++)
        {
          if (data[offset] == 0 && magnitude[offset] >= high)
            Follow(x, y, offset, low);

          offset++;
        }
      }
    }

    /// <summary>
    /// Marks the pixel with its magnitude, then scans the 5 by 5 window around it, clipped to the
    /// image, column by column. It recurses into the first unmarked neighbour at or above threshold
    /// and returns right after, so each call extends a single chain.
    /// </summary>
    private void Follow(int x1, int y1, int offset, float threshold)
    {
      var x0 = Max(0, x1 - 2);
      var x2 = Min(width - 1, x1 + 2);
      var y0 = Max(0, y1 - 2);
      var y2 = Min(height - 1, y1 + 2);

      data[offset] = magnitude[offset];

      for (var x = x0; x <= x2; x++)
      {
        for (var y = y0; y <= y2; y++)
        {
          var nowOffset = x + (y * width);

          if (y == y1 && x == x1)
            continue;

          if (data[nowOffset] == 0 && magnitude[nowOffset] >= threshold)
          {
            Follow(x, y, nowOffset, threshold);
            return;
          }
        }
      }
    }

    private void WriteEdges()
    {
      var offset = 0;

      for (var y = 0; y < height; y++)
      {
        for (var x = 0; x < width; x++)
        {
          // Marked pixels with a value above 1 become white; everything else becomes black,
          // including weak marked pixels at or below 1. Colors are written with SetPixel into the
          // source bitmap.
          bitmap.SetPixel(x, y, (data[offset] > 1) ? new SKColor(255, 255, 255) : new SKColor(0, 0, 0));

          offset++;
        }
      }
    }
  }
}
