/*
 * Finds the best blob in a Hough transform and keeps it as the filter result. Process pairs the
 * Hough lines and keeps each intersection whose angle falls inside the ShapeChecker band and whose
 * point lies near the image. Intersections that lie close together are merged, and every
 * significant combination of CornerCount points is formed from the rest. Combinations that
 * ShapeChecker accepts become blobs scored by the sum of their corner scores. The blob ranked
 * highest by SortBy is fixed up, clamped to the image rectangle and stored for GetResult.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    /// <summary>
    /// Detects blob of an image based on Hough transformed image.
    /// </summary>
    public sealed class BlobDetector : FilterBase, IFilter<HoughTransform, Blob>
    {
        /// <summary>
        /// Supplies the corner count, relative distances, angle limits and shape test used by every
        /// stage of detection.
        /// </summary>
        public ShapeChecker ShapeChecker { get; set; } = new();

        /// <summary>
        /// Ranking key for candidate blobs: the highest key wins, and by default blobs compare by
        /// RealScore.
        /// </summary>
        public Func<Blob, IComparable> SortBy { get; set; } = b => b?.RealScore;

        private Blob Best { get; set; }

        /// <inheritdoc/>
        public void Process(HoughTransform source)
        {
            var blob = DetectBlob(source);

            // Intercepts may lie slightly outside the image (see GetIntercepts), so the result's
            // points are clamped to the image rectangle; the score is carried over unchanged.
            Best = new Blob(blob.Points.Clamp(new SKRect(0, 0, source.Width, source.Height)), blob.Score);
        }

        /// <inheritdoc/>
        public void Process(object source)
        {
            // A source that is not a HoughTransform arrives as null.
            Process(source as HoughTransform);
        }

        /// <inheritdoc/>
        public Blob GetResult()
        {
            return Best;
        }

        /// <inheritdoc/>
        object IFilter.GetResult()
        {
            return GetResult();
        }

        /// <summary>
        /// Returns all possible blobs.
        /// </summary>
        /// <param name="possibleCorners">List of possible corners</param>
        /// <returns>List of blobs</returns>
        internal IEnumerable<Blob> GetPossibleBlobs(IEnumerable<IEnumerable<(SKPoint point, float score)>> possibleCorners)
        {
            // Each candidate corner set is materialized once with ToList, so the points and the
            // score sum come from the same enumeration; the blob score is the plain sum, e.g.
            // corners scored 0.9, 0.8, 0.7 and 0.6 give 3.0.
            return possibleCorners.Where(possibles => ShapeChecker.HasShape(possibles.Select(c => c.point)))
                                  .Select(corners => corners.ToList())
                                  .Select(blobs => new Blob(blobs.Select(c => c.point),
                                                            blobs.Sum(c => c.score)));
        }

        /// <summary>
        /// Returns all possible corners.
        /// </summary>
        /// <param name="intercepts">Scored list of interceptions of hough lines</param>
        /// <returns>Possible corners of the blob</returns>
        internal IEnumerable<IEnumerable<(SKPoint point, float score)>> GetPossibleCorners(IEnumerable<(SKPoint point, float score)> intercepts)
        {
            return intercepts.SignficantCombinations(ShapeChecker.CornerCount, ShapeChecker.MinPossibleCornerRelativeDist);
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
                // Only the references are dropped; nothing here disposes them.
                ShapeChecker = null;
                Best = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Bounds are inclusive on every side.
        /// </summary>
        private static bool IsInterceptValid(SKPoint intercept, SKRect bounds)
        {
            if (intercept.X < bounds.Left || intercept.Y < bounds.Top)
                return false;

            if (intercept.X > bounds.Right || intercept.Y > bounds.Bottom)
                return false;

            return true;
        }

        /// <summary>
        /// Score factor that is 1 at the perfect angle and falls off with the deviation: err =
        /// |angle - perfect| + perfect and the result is (perfect/err)². For a perfect angle of 90,
        /// an angle of 90 gives 1, and an angle of 60 or 120 gives 8100/14400 = 0.5625.
        /// </summary>
        private static float InverseAngleError(float angle, float perfectAngle)
        {
            var err = Math.Abs(angle - perfectAngle) + perfectAngle;

            return (perfectAngle * perfectAngle) / (err * err);
        }

        private Blob DetectBlob(HoughTransform hough)
        {
            var intercepts = GetIntercepts(hough);
            var possibleCorners = GetPossibleCorners(intercepts);
            var possibleBlobs = GetPossibleBlobs(possibleCorners);

            // Candidates are ranked descending by SortBy; FirstOrDefault takes the top one and
            // FixRectangle adjusts it against the Hough image size.
            return possibleBlobs.OrderByDescending(SortBy)
                                .FirstOrDefault()
                                .FixRectangle(new SKSize(hough.Width, hough.Height));
        }

        private IEnumerable<(SKPoint point, float score)> GetIntercepts(HoughTransform hough)
        {
            // Lines are materialized once because they are enumerated twice: once for the bounding
            // rectangle and once for the pairings.
            var lines = hough.GetLines().ToList();
            var intercepts = new List<(SKPoint point, float score)>();

            var loundaries = lines.SelectMany(l => new[] { l.Point1, l.Point2 }).GetBoundingRectangle() ?? SKRect.Empty;
            // Intercepts closer than this are merged by AddOrCollapse. The distance scales with
            // the smaller side of the box around all line endpoints; e.g. a 400 by 300 box and a
            // ratio of 0.05 give 15.
            var collapseThreshold = Math.Min(loundaries.Width, loundaries.Height) * ShapeChecker.MinCollapsingCornerRelativeDist;

            // Accepts intercepts from 5% left of and above the image out to 110% of its width and
            // height, so corners slightly outside the frame still count; for 1000 by 800 this is X
            // -50..1100 and Y -40..880.
            var bounds = new SKRect(-0.05f * hough.Width, -0.05f * hough.Height, 1.1f * hough.Width, 1.1f * hough.Height);

            var perfectAngle = ShapeChecker.PerfectInnerAngle;

            foreach (var pair in lines.Combinations(2))
            {
                var l1 = pair[0];
                var l2 = pair[1];

                var angle = l1.AngleBetweenInDegress(l2);
                // Pairs whose angle lies outside the allowed band are skipped; both limits are
                // exclusive, so an angle equal to either limit is rejected.
                if (angle <= ShapeChecker.MinAngle || angle >= ShapeChecker.MaxAngle)
                    continue;

                var intercept = l1.Intersection(l2);
                if (!IsInterceptValid(intercept, bounds))
                    continue;

                // An intercept's score is the product of both line scores and the angle factor, so
                // two strong lines meeting at the perfect angle rank highest.
                intercepts.AddOrCollapse((intercept, l1.Score * l2.Score * InverseAngleError(angle, perfectAngle)), collapseThreshold);
            }

            // Intercepts are returned strongest first.
            return intercepts.OrderByDescending(i => i.score);
        }
    }
}
