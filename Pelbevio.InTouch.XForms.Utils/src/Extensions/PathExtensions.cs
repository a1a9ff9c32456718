/*
 * Converts a SkiaSharp path into a PdfSharpCore XGraphicsPath by walking its raw verbs one by one,
 * so a shape built with Skia can be drawn into a PDF.
 */
using PdfSharpCore.Drawing;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    public static class PathExtensions
    {
        /// <summary>
        /// The same figures as a PDF graphics path (quadratic and conic curves become cubic ones).
        /// </summary>
        public static XGraphicsPath ToXGraphicsPath(this SKPath path)
        {
            var result = new XGraphicsPath();
            using (var iterator = path.CreateRawIterator())
            {
                // The raw iterator writes up to four points per verb, and point 0 is the segment's
                // starting point.
                var points = new SKPoint[4];
                SKPathVerb verb;
                while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                {
                    switch (verb)
                    {
                        case SKPathVerb.Move:
                            // A move only starts a new figure; its point is not added, and the
                            // next segment simply begins there.
                            result.StartFigure();
                            break;
                        case SKPathVerb.Line:
                            result.AddLine(points[0].X, points[0].Y, points[1].X, points[1].Y);
                            break;
                        case SKPathVerb.Quad:
                        case SKPathVerb.Conic:
                            // Degree elevation: each cubic control point lies two thirds of the
                            // way from an end point toward the quadratic control point. For
                            // example, from (0,0) with control (3,3) to (6,0), c1 is (2,2) and c2
                            // is (4,2). Conics take the same route with their weight ignored, so
                            // they come out as plain quadratics.
                            var c1 = points[0] + new SKPoint((points[1].X - points[0].X) * 2 / 3, (points[1].Y - points[0].Y) * 2 / 3);
                            var c2 = points[2] + new SKPoint((points[1].X - points[2].X) * 2 / 3, (points[1].Y - points[2].Y) * 2 / 3);
                            result.AddBezier(Point(points[0]), Point(c1), Point(c2), Point(points[2]));
                            break;
                        case SKPathVerb.Cubic:
                            result.AddBezier(Point(points[0]), Point(points[1]), Point(points[2]), Point(points[3]));
                            break;
                        case SKPathVerb.Close:
                            result.CloseFigure();
                            break;
                    }
                }
            }

            return result;
        }

        private static XPoint Point(SKPoint point) => new XPoint(point.X, point.Y);
    }
}
