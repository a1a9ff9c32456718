/*
 * Builds a Hough line accumulator from a bitmap and serves the strongest lines from it. Process
 * votes, for every pixel brighter than ImageFilters.LineColorThreshold, into a 180-angle by
 * distance grid measured from the image centre, then records the mean of all non-empty cells.
 * GetLines keeps cells above a threshold that are maxima of their neighbourhood and returns the
 * top N as HoughLine objects. That threshold is either fixed or ThresholdSigma times the mean.
 * GetResult returns the instance itself, so the next filter queries lines from it.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
  public sealed class HoughTransform : FilterBase, IFilter<SKBitmap, HoughTransform>
  {
    /// <summary>
    /// Integer division: the theta window is 21 steps (21 degrees) on each side of a peak, and the
    /// distance window is 8 cells on each side.
    /// </summary>
    private const int NeighbourhoodThetaSize = 360 / 17;
    private const int NeighbourhoodDistSize = 360 / 45;

    private const int MaxTheta = 180;
    /// <summary>
    /// One accumulator column per degree, covering 0 up to but not including π radians.
    /// </summary>
    private const float ThetaStep = (float)(Math.PI / MaxTheta);

    private const int VotingDelta = 2;
    /// <summary>
    /// Each vote is spread over the distance cell and the two cells on each side with these
    /// weights, so a point whose distance truncates near a cell boundary still reinforces the
    /// neighbouring cells.
    /// </summary>
    private static readonly int[] votingWeights = new int[] { 1, 2, 3, 2, 1 };

    public bool AutoSetting { get; set; } = true;

    /// <summary>
    /// Number of the points to be returned when <see cref="GetLines()" /> method is called.
    /// </summary>
    public int N { get; set; } = 25;

    /// <summary>
    /// Minimum score of the hough transform point to be fit in the returned list.
    /// </summary>
    public int Threshold { get; set; } = 75;

    /// <summary>
    /// With AutoSetting, the line threshold is this factor times the accumulator mean; e.g. a mean
    /// of 40 gives (int)62.0 = 62.
    /// </summary>
    public float ThresholdSigma { get; set; } = 1.55f;

    public int Width { get; private set; }
    public int Height { get; private set; }

    private int[] HoughArray { get; set; }

    private int HoughHeight { get; set; }

    private int DoubleHeight { get; set; }

    /// <summary>
    /// Stays true until any pixel votes; while it is true, GetLines returns an empty list.
    /// </summary>
    private bool Empty { get; set; }

    private float[] SinCache { get; set; }

    private float[] CosCache { get; set; }

    /// <summary>
    /// Integer mean of the non-zero accumulator cells, despite its name.
    /// </summary>
    private int Median { get; set; }

    private SKPoint Center { get; set; }

    public void Process(SKBitmap source)
    {
      Width = source.Width;
      Height = source.Height;

      Init();

      for (var y = 0; y < Height; y++)
      {
        for (var x = 0; x < Width; x++)
        {
          // Only the first byte of each pixel is read, through GetAddr8, so a one-byte edge map
          // such as Canny's output is expected.
          if (source.GetAddr8(x, y) > ImageFilters.LineColorThreshold)
          {
            AddPoint(x, y);
          }
        }
      }

      var sum = 0;
      var count = 0;

      for (var t = 0; t < MaxTheta; t++)
      {
        for (var r = 0; r < DoubleHeight; r++)
        {
          // The accumulator is laid out one row per distance: cell (t, r) is at t + 180·r.
          var currentValue = HoughArray[t + (MaxTheta * r)];
          if (currentValue > 0)
          {
            sum += currentValue;
            ++count;
          }
        }
      }

      // Integer division truncates, e.g. a sum of 1000 over 30 cells gives 33.
      Median = count > 0 ? (sum / count) : 0;
    }

    /// <inheritdoc/>
    public void Process(object source)
    {
      Process(source as SKBitmap);
    }

    /// <inheritdoc/>
    public HoughTransform GetResult()
    {
      return this;
    }

    /// <inheritdoc/>
    object IFilter.GetResult()
    {
      return GetResult();
    }

    /// <summary>
    /// Enumerate a list of all known lines in hough transform.
    /// </summary>
    public IEnumerable<HoughLine> GetLines()
    {
      var threshold = AutoSetting ? (int)(ThresholdSigma * Median) : Threshold;
      return GetLines(N, threshold);
    }

    /// <summary>
    /// Gets the list of the lines with top -n- highest scored values.
    /// </summary>
    /// <param name="n">Count of the lines</param>
    public IEnumerable<HoughLine> GetLines(int n)
    {
      var threshold = AutoSetting ? (int)(ThresholdSigma * Median) : Threshold;
      return GetLines(n, threshold);
    }

    /// <summary>
    /// Gets the list of the lines with top -n- highest scored values.
    /// </summary>
    /// <param name="n">Count of the lines</param>
    /// <param name="threshold">Minimum points to be counted as a line.</param>
    public IEnumerable<HoughLine> GetLines(int n, int threshold)
    {
      var hough = new List<HoughLine>(n);

      if (Empty)
        return hough;

      for (var t = 0; t < MaxTheta; t++)
      {
        // Rows within NeighbourhoodDistSize of either end are skipped, so IsLocalMaxima never
        // reads past the distance range; only theta wraps around.
        for (var r = NeighbourhoodDistSize; r < DoubleHeight - NeighbourhoodDistSize; r++)
        {
          var currentPoint = HoughArray[t + (MaxTheta * r)];

          // A cell must be strictly above the threshold to count.
          if (currentPoint <= threshold)
            continue;

          if (!IsLocalMaxima(currentPoint, t, r))
            continue;

          var theta = t * ThetaStep;

          hough.Add(new HoughLine(theta, r, Width, Height, currentPoint));
        }
      }

      // Sorting uses HoughLine's own ordering, and the reverse puts its greatest first before n
      // lines are taken.
      hough.Sort();
      hough.Reverse();

      return hough.Take(n);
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
        HoughArray = null;
        SinCache = null;
        CosCache = null;
      }

      base.Dispose(disposing);
    }

    private void Init()
    {
      // The distance range is half of √2 times the larger side, which covers every pixel's
      // distance from the centre; e.g. 640 by 480 gives (int)905.09 / 2 = 452, and so 904 distance
      // rows.
      HoughHeight = (int)(Math.Sqrt(2) * Math.Max(Height, Width)) / 2;
      DoubleHeight = 2 * HoughHeight;
      HoughArray = new int[MaxTheta * DoubleHeight];

      Center = new SKPoint(Width / 2f, Height / 2f);
      Empty = true;
      Median = 0;

      SinCache = new float[MaxTheta];
      CosCache = new float[MaxTheta];

      for (var t = 0; t < MaxTheta; t++)
      {
        var theta = t * ThetaStep;
        SinCache[t] = (float)Math.Sin(theta);
        CosCache[t] = (float)Math.Cos(theta);
      }
    }

    /// <summary>
    /// A peak fails if any cell in the window is strictly greater, so equal neighbouring peaks are
    /// both kept. Theta wraps around modulo 180 without mirroring the distance.
    /// </summary>
    private bool IsLocalMaxima(int possiblePeak, int t, int r)
    {
      for (var dt = -NeighbourhoodThetaSize; dt <= NeighbourhoodThetaSize; dt++)
      {
        for (var dr = -NeighbourhoodDistSize; dr <= NeighbourhoodDistSize; dr++)
        {
          var theta = t + dt;
          var dist = r + dr;

          if (theta < 0)
            theta += MaxTheta;
          else if (theta >= MaxTheta)
            theta -= MaxTheta;

          if (HoughArray[theta + (MaxTheta * dist)] > possiblePeak)
            return false;
        }
      }

      return true;
    }

    private void AddPoint(int x, int y)
    {
      for (var t = 0; t < MaxTheta; t++)
      {
        // Signed distance of the point from the centre along angle t, truncated toward zero, then
        // shifted by HoughHeight so that negative distances index from row 0.
        var r = (int)((x - Center.X) * CosCache[t] + (y - Center.Y) * SinCache[t]);
        r += HoughHeight;

        // Distances outside the grid are dropped, and votes spilling off either end are dropped
        // one by one below.
        if ((r < 0) || (r >= DoubleHeight))
          continue;

        for (var dr = -VotingDelta; dr <= VotingDelta; dr++)
        {
          var location = r + dr;

          if ((location < 0) || (location >= DoubleHeight))
            continue;

          HoughArray[t + (MaxTheta * location)] += votingWeights[dr + VotingDelta];
        }
      }

      Empty = false;
    }
  }
}
