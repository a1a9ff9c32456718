/*
 * Decides whether a cloud of edge points forms the shape selected in Shape, and HasShape
 * dispatches on Shape to the matching test. Circles are tested by comparing each point's distance
 * from the bounding box centre with a radius derived from the box. Triangles and quadrilaterals
 * are tested by pruning, in OptimizeShape, the ConvexHull vertices that barely bend the outline,
 * then counting the corners that remain. The tuning properties clamp assigned values into fixed
 * ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    public sealed class ShapeChecker
    {
        /// <summary>
        /// These defaults are written straight to the fields, so only values assigned through the
        /// properties are clamped.
        /// </summary>
        private float minAcceptableDistortion = 0.5f;
        private float relativeDistortionLimit = 0.03f;
        private float epsilon = 0.2f;
        private float minAngle = 60;
        private float maxAngle = 120;
        private float minPossibleCornerRelativeDist = 0.25f;
        private float minCollapsingCornerRelativeDist = 0.1f;

        public Shape Shape { get; set; } = Shape.Quadrilateral;

        public float Epsilon
        {
            get
            {
                return epsilon;
            }
            set
            {
                // Clamped to 0..1. OptimizeShape uses it both as an absolute distance threshold
                // (Epsilon / 100) and as a ratio threshold.
                epsilon = Math.Min(1, Math.Max(0, value));
            }
        }

        public int CornerCount
        {
            get
            {
                // Shapes other than these two, such as Circle, report 0 here and in
                // PerfectInnerAngle.
                switch (Shape)
                {
                    case Shape.Quadrilateral: return 4;
                    case Shape.Triangle: return 3;
                    default: return 0;
                }
            }
        }

        public int PerfectInnerAngle
        {
            get
            {
                switch (Shape)
                {
                    case Shape.Quadrilateral: return 90;
                    case Shape.Triangle: return 60;
                    default: return 0;
                }
            }
        }

        public float MinAcceptableDistortion
        {
            get
            {
                return minAcceptableDistortion;
            }
            set
            {
                // Clamped only from below, so any non-negative distance is accepted.
                minAcceptableDistortion = Math.Max(0, value);
            }
        }

        public float RelativeDistortionLimit
        {
            get
            {
                return relativeDistortionLimit;
            }
            set
            {
                relativeDistortionLimit = Math.Max(0, Math.Min(1, value));
            }
        }

        public float MinAngle
        {
            get
            {
                return minAngle;
            }
            set
            {
                // Both angle bounds are clamped to 0..180 degrees, each independently of the
                // other.
                minAngle = Math.Max(0, Math.Min(180, value));
            }
        }

        public float MaxAngle
        {
            get
            {
                return maxAngle;
            }
            set
            {
                maxAngle = Math.Max(0, Math.Min(180, value));
            }
        }

        public float MinPossibleCornerRelativeDist
        {
            get
            {
                return minPossibleCornerRelativeDist;
            }
            set
            {
                minPossibleCornerRelativeDist = Math.Max(0, Math.Min(1, value));
            }
        }

        public float MinCollapsingCornerRelativeDist
        {
            get
            {
                return minCollapsingCornerRelativeDist;
            }
            set
            {
                minCollapsingCornerRelativeDist = Math.Max(0, Math.Min(1, value));
            }
        }

        public bool IsCircle(IList<SKPoint> edgePoints)
        {
            return IsCircle(edgePoints, out _, out _);
        }

        public bool IsCircle(IList<SKPoint> edgePoints, out SKPoint center, out float radius)
        {
            // Fewer than 8 points are rejected outright, with a zero centre and a zero radius.
            if (edgePoints.Count < 8)
            {
                center = new SKPoint(0, 0);
                radius = 0;
                return false;
            }

            // If the bounding box comes back null, SKRect.Empty is used instead.
            var framingRec = edgePoints.GetBoundingRectangle() ?? SKRect.Empty;
            center = new SKPoint(framingRec.MidX, framingRec.MidY);
            // The radius is the mean of half the width and half the height, so an elongated cloud
            // is measured against an in-between circle.
            radius = (framingRec.Width + framingRec.Height) / 4;

            var distortion = 0.0f;

            for (int i = 0, c = edgePoints.Count; i < c; i++)
            {
                distortion += Math.Abs(center.Dist(edgePoints[i]) - radius);
            }

            // This gives the average absolute deviation of the points from that radius.
            distortion /= edgePoints.Count;

            // For example, a 100 x 100 box gives radius 50 and an allowance of max(0.5, 100 *
            // 0.03) = 3, so the points may stray from 50 by 3 on average. For tiny boxes the 0.5
            // floor takes over.
            var maxDistortion = Math.Max(MinAcceptableDistortion, (framingRec.Width + framingRec.Height) / 2 * RelativeDistortionLimit);

            return distortion <= maxDistortion;
        }

        public bool IsQuadrilateral(IList<SKPoint> edgePoints)
        {
            return IsQuadrilateral(edgePoints, out _);
        }

        public bool IsQuadrilateral(IList<SKPoint> edgePoints, out IList<SKPoint> corners)
        {
            corners = GetShapeCorners(edgePoints);
            // The count must match exactly. A hull that keeps five or more corners after pruning,
            // or one with fewer than four points, is not a quadrilateral.
            return corners.Count == 4;
        }

        public bool IsTriangle(IList<SKPoint> edgePoints)
        {
            return IsTriangle(edgePoints, out _);
        }

        public bool IsTriangle(IList<SKPoint> edgePoints, out IList<SKPoint> corners)
        {
            corners = GetShapeCorners(edgePoints);
            return corners.Count == 3;
        }

        public List<SKPoint> OptimizeShape(IList<SKPoint> cloud)
        {
            // Works on a copy, so the caller's list is left untouched. Inputs of three or fewer
            // points are returned as they are.
            List<SKPoint> coordinateList = cloud.ToList();

            if (coordinateList.Count > 3)
            {
                int vertexPoint;
                // Each pass removes at most one point and then recomputes all distances, because
                // removing a vertex changes its neighbours' triples. The loop ends when no vertex
                // qualifies or only three remain.
                do
                {
                    vertexPoint = -1;

                    int removePointIndex = -1;
                    var shortestLocalDistance = float.MaxValue;

                    float fullDistance = 0;

                    for (var pointIndex = 0; pointIndex < coordinateList.Count; pointIndex++)
                    {
                        // Measures the distance of the middle point of each consecutive triple
                        // from the line through its neighbours. The indices wrap at the end, so
                        // the outline is treated as closed, and a small value means that vertex
                        // barely bends the outline.
                        var localDistance = coordinateList[(pointIndex + 1) % coordinateList.Count].DistToLine(coordinateList[pointIndex], coordinateList[(pointIndex + 2) % coordinateList.Count]);

                        if (localDistance < shortestLocalDistance)
                        {
                            removePointIndex = (pointIndex + 1) % coordinateList.Count;
                            shortestLocalDistance = localDistance;
                        }

                        fullDistance += localDistance;
                    }

                    // The flattest vertex is dropped if its distance is below Epsilon / 100, or
                    // below Epsilon times the mean distance of the other vertices. For example,
                    // with Epsilon 0.2 and distances 0.5, 10, 10, 10, 10, the mean of the others
                    // is 40 / 4 = 10; the ratio 0.05 is under 0.2, so that point goes.
                    if (shortestLocalDistance < Epsilon / 100 || shortestLocalDistance / ((fullDistance - shortestLocalDistance) / (coordinateList.Count - 1)) < Epsilon)
                    {
                        vertexPoint = removePointIndex;
                        coordinateList.RemoveAt(vertexPoint);
                    }
                }
                while (vertexPoint >= 0 && coordinateList.Count > 3);
            }

            return coordinateList;
        }

        public bool HasShape(Blob blob)
        {
            return HasShape(blob.Points);
        }

        /// <summary>
        /// The cloud is copied into a new list for each test, and any Shape value without a test
        /// yields false.
        /// </summary>
        public bool HasShape(IEnumerable<SKPoint> cloud)
        {
            switch (Shape)
            {
                case Shape.Circle:
                    return IsCircle(cloud.ToList());
                case Shape.Quadrilateral:
                    return IsQuadrilateral(cloud.ToList());
                case Shape.Triangle:
                    return IsTriangle(cloud.ToList());
                default:
                    return false;
            }
        }

        private List<SKPoint> GetShapeCorners(IList<SKPoint> cloud)
        {
            // Corners are found by pruning the points returned by ConvexHull, not the raw cloud.
            return OptimizeShape(cloud.ConvexHull());
        }
    }
}
