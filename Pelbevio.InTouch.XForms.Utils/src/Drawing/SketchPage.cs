/*
 * Records one page's strokes in a 1080-unit-wide space, scaling each incoming point by 1080
 * divided by the caller's canvas width. Start opens a stroke, AddPoint extends it with cubic
 * curves built from queued points, End clears the last queued point, and Erase removes strokes hit
 * by an eraser point. Undo and Redo move the last stroke between DrawingContexts and Undos, and
 * starting a stroke clears Undos.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SketchPage : IDisposable
    {
        private const int DefaultWidth = 1080;

        /// <summary>
        /// The two most recent scaled points; SKPoint.Empty, the origin, marks a free slot.
        /// </summary>
        private SKPoint beforeLastPoint;
        private SKPoint lastPoint;

        [JsonProperty]
        public Collection<DrawingContext> DrawingContexts { get; } = new Collection<DrawingContext>();

        /// <summary>
        /// Not serialized, so redo history is lost on a JSON round trip.
        /// </summary>
        public Collection<DrawingContext> Undos { get; } = new Collection<DrawingContext>();

        public SketchPage()
        {
        }

        public SketchPage(Collection<DrawingContext> drawingContexts)
        {
            // Uses the caller's collection itself, so this page disposes those strokes along with
            // its own.
            DrawingContexts = drawingContexts;
        }

        public void Dispose()
        {
            DrawingContexts.DisposeSafely();
            Undos.DisposeSafely();

            DrawingContexts.Clear();
            Undos.Clear();
        }

        public void Undo()
        {
            // Expects at least one stroke, since Last throws on an empty list. The stroke moves to
            // Undos instead of being disposed, so Redo can restore it.
            Undos.Add(DrawingContexts.Last());
            DrawingContexts.RemoveAt(DrawingContexts.Count - 1);
        }

        public void Redo()
        {
            // Expects an earlier Undo with no stroke started since, because Start clears Undos.
            DrawingContexts.Add(Undos.Last());
            Undos.RemoveAt(Undos.Count - 1);
        }

        public bool IsBlank()
        {
            if (DrawingContexts.Count == 0)
            {
                return true;
            }

            // Strokes whose paths hold nothing still leave the page blank.
            return DrawingContexts.All(c => c.Path.IsEmpty);
        }

        public void Start(Brush brush, SKPoint point, float width)
        {
            var drawingContext = new DrawingContext { Brush = brush, Path = new SKPath() };

            Start(drawingContext, point, width);
        }

        public void Start(Stamp stamp, SKPoint point, float width)
        {
            var drawingContext = new DrawingContext { Stamp = stamp, Path = new SKPath() };

            Start(drawingContext, point, width);
        }

        public void AddPoint(SKPoint point, float width, bool force = false)
        {
            // Ignored until a stroke has been started.
            if (DrawingContexts.Count == 0)
            {
                return;
            }

            var p = ScaleRelative(point, width);

            SKPath path = DrawingContexts.Last().Path;

            // In smoothed mode, every second point closes a cubic whose control points are the two
            // queued points. After Start at A: B is only queued, C adds CubicTo(A, B, C) and frees
            // lastPoint, D is queued, and E adds CubicTo(C, D, E).
            if (!force)
            {
                if (beforeLastPoint != SKPoint.Empty && lastPoint != SKPoint.Empty)
                {
                    path.CubicTo(beforeLastPoint, lastPoint, p);

                    lastPoint = default(SKPoint);
                }

                QueuePoint(p);
            }
            else
            {
                // Forced mode draws straight lines through the pending point and the new one
                // without queueing.
                if (lastPoint != SKPoint.Empty)
                {
                    path.LineTo(lastPoint);
                }

                path.LineTo(p);
            }
        }

        public void Erase(Brush brush, SKPoint point, float width)
        {
            // Eraser radius is half the eraser's stroke width in page units; for example, width 20
            // on a 540-wide canvas gives 20.
            var p0 = ScaleRelative(brush.StrokeWidth * 0.5f, width);
            var p = ScaleRelative(point, width);

            // Iterates over a copy so strokes can be removed mid-loop; a stroke hit at several
            // points is removed once, and later Remove calls find nothing.
            foreach (var context in DrawingContexts.ToList())
            {
                // Each stroke widens the segment reach by three quarters of its own brush or stamp
                // stroke width.
                var p1 = ScaleRelative((context.Brush ?? context.Stamp).StrokeWidth * 0.75f, width);
                var last = default(SKPoint);

                foreach (var next in context.Path.Points)
                {
                    // A stroke is hit when one of its points is within the eraser radius, when the
                    // eraser is within reach of a segment between consecutive points, or by the
                    // Intersects test against the previous eraser position. The first point has no
                    // segment yet.
                    if ((next.Dist(p) <= p0)
                        || (last != SKPoint.Empty && p.IntersectsLineSegment(p0 + p1, last, next))
                        || (last != SKPoint.Empty && lastPoint != SKPoint.Empty && p.Intersects(lastPoint, last, next)))
                    {
                        lock (DrawingContexts)
                        {
                            DrawingContexts.Remove(context);
                        }
                    }

                    last = next;
                }
            }

            // Remembers this eraser position for the next call's Intersects test; End clears it.
            lastPoint = p;
        }

        public void End()
        {
            lastPoint = default(SKPoint);
        }

        /// <summary>
        /// Converts to page units with a factor of 1080 / size, or size / 1080 when inverse is set.
        /// For example, point (100, 50) on a 540-wide canvas becomes (200, 100).
        /// </summary>
        private static SKPoint ScaleRelative(SKPoint point, float size, bool inverse = false)
        {
            float scalingFactor = GetScalingFactor(size, inverse);

            return new SKPoint(point.X * scalingFactor, point.Y * scalingFactor);
        }

        private static double ScaleRelative(double value, double size, bool inverse = false)
        {
            double scalingFactor = GetScalingFactor(size, inverse);

            return value * scalingFactor;
        }

        private static float ScaleRelative(float value, float size, bool inverse = false)
        {
            return (float)ScaleRelative((double)value, size, inverse);
        }

        private static double GetScalingFactor(double size, bool inverse)
        {
            if (inverse)
            {
                return size / DefaultWidth;
            }

            return DefaultWidth / size;
        }

        private static float GetScalingFactor(float size, bool inverse)
        {
            return (float)GetScalingFactor((double)size, inverse);
        }

        private void Start(DrawingContext drawingContext, SKPoint point, float width)
        {
            // A new stroke discards redo history.
            Undos?.Clear();

            var p = ScaleRelative(point, width);

            drawingContext.Path.MoveTo(p);

            DrawingContexts.Add(drawingContext);

            // With lastPoint cleared by End, the start point becomes the first control point of
            // the curve formed by the next two AddPoint calls.
            QueuePoint(p);
        }

        private void QueuePoint(SKPoint point)
        {
            beforeLastPoint = lastPoint;
            lastPoint = point;
        }
    }
}
