/*
 * Turns a point set into a scored shape: the points are sorted relative to the computed center and
 * shifted, then area, perimeter and RealScore are derived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    public sealed class Blob
    {
        public Blob(IEnumerable<SKPoint> points, float score = 1.0f)
        {
            var list = points.ToList();
            Center = list.CalculateCenter();
            Points = list;
            // Requires Center to be set first, and Area and Perimeter below follow this order.
            Points.Sort((p1, p2) => p1.MirrorY().CompareTo(p2.MirrorY(), Center.MirrorY()));
            Points.ShiftRight(1);
            Area = Points.CalculateArea();
            Perimeter = Points.CalculatePerimeter();
            // Magnitude floored at 1: -3 gives 3, 0.5 gives 1.
            Score = Math.Max(Math.Abs(score), 1);
            // Fourth root of area times root of perimeter times Score: area 16, perimeter 4, score
            // 1 gives 2 × 2 × 1 = 4.
            RealScore = (float)(Math.Sqrt(Math.Sqrt(Area)) * Math.Sqrt(Perimeter) * Score);
        }

        public List<SKPoint> Points { get; }

        public float Area { get; }

        public float Perimeter { get; }

        public SKPoint Center { get; }

        public float Score { get; }

        public float RealScore { get; }
    }
}
