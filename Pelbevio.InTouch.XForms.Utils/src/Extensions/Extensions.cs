/*
 * Static helpers for the SkiaSharp image processing and drawing code, plus some string, hashing
 * and stream utilities. Most of the point geometry (distances, segment tests, clockwise ordering,
 * shoelace area, monotone-chain hull, line intersection) is built on the private Cross, Dot and
 * ClockAngle helpers at the end. CreateTransformationMatrix turns a box and a four-corner quad
 * into a perspective matrix, and DrawBitmap places a bitmap by stretch and alignment through
 * Align. Combinations, SignficantCombinations and AddOrCollapse work on scored points. Link splits
 * HTML around tags and links before wrapping matches of RegExUtility patterns in anchors. No
 * method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Utils.Utilities.RegEx;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Extensions
{
    /// <summary>
    /// Numbers, strings, streams and the point geometry of the image processing and drawing code.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Maps value linearly from [from1, to1] onto [from2, to2]; 5 in 0..10 onto 100..200 gives 150.
        /// </summary>
        public static double Remap(double value, double from1, double to1, double from2, double to2)
        {
            // Equal source bounds would divide by zero, so from2 is returned instead. Values
            // outside the source range extrapolate: 15 in 0..10 onto 100..200 gives 250.
            return from1 == to1 ? from2 : from2 + ((value - from1) * (to2 - from2) / (to1 - from1));
        }

        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
            return (float)Remap((double)value, from1, to1, from2, to2);
        }

        public static float Clamp(this float value, float min, float max)
        {
            // When min exceeds max the result is min: min 5, max 1 and value 3 gives Min(1, 3) =
            // 1, then Max(5, 1) = 5.
            return Math.Max(min, Math.Min(max, value));
        }

        public static SKPoint Clamp(this SKPoint point, SKRect rect)
        {
            return new SKPoint(point.X.Clamp(rect.Left, rect.Right), point.Y.Clamp(rect.Top, rect.Bottom));
        }

        public static IEnumerable<SKPoint> Clamp(this IEnumerable<SKPoint> points, SKRect rect)
        {
            // ToList evaluates the clamping once, so enumerating the result again does not clamp
            // again.
            return points.Select(p => p.Clamp(rect)).ToList();
        }

        public static float Dist(this SKPoint a, SKPoint b)
        {
            return SKPoint.Distance(a, b);
        }

        /// <summary>
        /// Distance from point to the infinite line through a and b (to a, when a equals b).
        /// </summary>
        public static float DistToLine(this SKPoint point, SKPoint a, SKPoint b)
        {
            var length = a.Dist(b);
            // A zero-length line has no direction, so the distance to its single point is used
            // instead.
            if (length == 0)
            {
                return point.Dist(a);
            }

            // The cross product's magnitude is the parallelogram area on a-b, and dividing by the
            // base gives the height. Point (0,1) with a (0,0) and b (2,0): |2| / 2 = 1.
            return Math.Abs(Cross(b - a, point - a)) / length;
        }

        /// <summary>
        /// Whether the segment a-b passes within radius of point.
        /// </summary>
        public static bool IntersectsLineSegment(this SKPoint point, float radius, SKPoint a, SKPoint b)
        {
            var ab = b - a;
            var lengthSquared = (ab.X * ab.X) + (ab.Y * ab.Y);
            // t projects the point onto a-b and is clamped to [0, 1], so the nearest point stays
            // on the segment. With a (0,0), b (10,0) and point (15,3): 150 / 100 = 1.5 clamps to
            // 1, so the nearest point is (10,0) at distance about 5.83.
            var t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Dot(point - a, ab) / lengthSquared));
            return point.Dist(new SKPoint(a.X + (t * ab.X), a.Y + (t * ab.Y))) <= radius;
        }

        /// <summary>
        /// Whether the segment point-other crosses the segment a-b.
        /// </summary>
        public static bool Intersects(this SKPoint point, SKPoint other, SKPoint a, SKPoint b)
        {
            float d1 = Cross(b - a, point - a), d2 = Cross(b - a, other - a);
            float d3 = Cross(other - point, a - point), d4 = Cross(other - point, b - point);
            // Each segment's endpoints must lie strictly on opposite sides of the other's line.
            // Touching at an endpoint or collinear overlap gives a zero cross product and so
            // false.
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        public static SKPoint MirrorY(this SKPoint point)
        {
            return new SKPoint(point.X, -point.Y);
        }

        /// <summary>
        /// Orders points clockwise around center, starting at twelve o'clock (y pointing up); points
        /// at the same angle order by distance.
        /// </summary>
        public static int CompareTo(this SKPoint a, SKPoint b, SKPoint center)
        {
            // Ties in angle, such as two points on the same ray from center, fall back to
            // distance, so the nearer point comes first.
            var result = ClockAngle(a - center).CompareTo(ClockAngle(b - center));
            return result != 0 ? result : a.Dist(center).CompareTo(b.Dist(center));
        }

        /// <summary>
        /// Multiplies the point in place by factor.
        /// </summary>
        public static void Scale(ref this SKPoint point, SKPoint factor)
        {
            // The ref receiver writes the result back into the caller's variable rather than into
            // a copy.
            point = new SKPoint(point.X * factor.X, point.Y * factor.Y);
        }

        public static SKPoint ToRelative(this SKPoint point, SKSize size)
        {
            // A zero width or height gives infinite or NaN coordinates, because float division
            // does not throw.
            return new SKPoint(point.X / size.Width, point.Y / size.Height);
        }

        public static SKPoint ToAbsolute(this SKPoint point, SKSize size)
        {
            return new SKPoint(point.X * size.Width, point.Y * size.Height);
        }

        public static SKPoint CalculateCenter(this IEnumerable<SKPoint> points)
        {
            var list = points.ToList();
            // An empty sequence gives SKPoint.Empty, the origin.
            return list.Count == 0 ? SKPoint.Empty : new SKPoint(list.Average(p => p.X), list.Average(p => p.Y));
        }

        /// <summary>
        /// Area of the polygon the points outline in order (shoelace formula).
        /// </summary>
        public static float CalculateArea(this IList<SKPoint> points)
        {
            float sum = 0;
            for (var i = 0; i < points.Count; i++)
            {
                // The modulo closes the outline with the edge from the last point back to the
                // first. For the square (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0, so the
                // area is 2 / 2 = 1.
                sum += Cross(points[i], points[(i + 1) % points.Count]);
            }

            // The sign of the sum follows the winding direction, so Abs makes the area independent
            // of orientation. Fewer than three points give 0.
            return Math.Abs(sum) / 2;
        }

        public static float CalculatePerimeter(this IList<SKPoint> points)
        {
            float sum = 0;
            // The closing edge back to the first point is counted too, so two points count their
            // distance twice.
            for (var i = 0; points.Count > 1 && i < points.Count; i++)
            {
                sum += points[i].Dist(points[(i + 1) % points.Count]);
            }

            return sum;
        }

        /// <summary>
        /// Rotates the list in place by count places to the right: [a, b, c] by 1 gives [c, a, b].
        /// </summary>
        public static void ShiftRight<T>(this IList<T> list, int count)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            // The copy is needed because writing in place would overwrite items before they are
            // moved.
            var copy = list.ToList();
            for (var i = 0; i < copy.Count; i++)
            {
                // Adding Count before the second modulo keeps the index non-negative for negative
                // counts. By -1, [a, b, c] becomes [b, c, a], a left rotation.
                list[(((i + count) % copy.Count) + copy.Count) % copy.Count] = copy[i];
            }
        }

        /// <summary>
        /// The convex hull in outline order (monotone chain).
        /// </summary>
        public static IList<SKPoint> ConvexHull(this IList<SKPoint> points)
        {
            // Duplicates are removed by value and the points are sorted by X then Y. Fewer than
            // three distinct points come back as they are, in that sorted order.
            var sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
            {
                return sorted;
            }

            var hull = new List<SKPoint>();
            // The ascending pass builds one chain of the hull and the descending pass builds the
            // other.
            foreach (var pass in new[] { sorted, Enumerable.Reverse(sorted).ToList() })
            {
                // start limits popping to points this pass added, so the second pass never removes
                // the first chain.
                var start = hull.Count;
                foreach (var p in pass)
                {
                    // Only strict left turns (positive cross) are kept, so collinear points on an
                    // edge are dropped. For (0,0), (1,1), (2,0) the ascending pass gets cross -2
                    // at (2,0) and pops (1,1).
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 2]) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }

                    hull.Add(p);
                }

                // Each pass ends on the point the other pass starts from, so that point is removed
                // to avoid listing it twice.
                hull.RemoveAt(hull.Count - 1);
            }

            return hull;
        }

        public static bool IsConvex(this IEnumerable<SKPoint> points)
        {
            var list = points.ToList();
            int sign = 0;
            for (var i = 0; i < list.Count; i++)
            {
                // Computes the turn at each vertex from its two edges, wrapping around the list.
                // Zero turns (collinear, or fewer than three points) are skipped, so such inputs
                // come back as convex.
                var cross = Cross(list[(i + 1) % list.Count] - list[i], list[(i + 2) % list.Count] - list[(i + 1) % list.Count]);
                if (cross == 0)
                {
                    continue;
                }

                // Only the turn signs are compared: true means every non-zero turn bends the same
                // way.
                if (sign != 0 && Math.Sign(cross) != sign)
                {
                    return false;
                }

                sign = Math.Sign(cross);
            }

            return true;
        }

        /// <summary>
        /// The smallest rectangle holding all points; null for no points.
        /// </summary>
        public static SKRect? GetBoundingRectangle(this IEnumerable<SKPoint> points)
        {
            var list = points.ToList();
            if (list.Count == 0)
            {
                return null;
            }

            return new SKRect(list.Min(p => p.X), list.Min(p => p.Y), list.Max(p => p.X), list.Max(p => p.Y));
        }

        public static SKRect CalculateRectangle(this (SKPoint TopLeft, SKPoint TopRight, SKPoint BottomRight, SKPoint BottomLeft) corners)
        {
            // Four points are passed, so the bounding rectangle is never null here.
            return new[] { corners.TopLeft, corners.TopRight, corners.BottomRight, corners.BottomLeft }.GetBoundingRectangle().Value;
        }

        public static SKPath ToSkPath(this SKRect rect)
        {
            var path = new SKPath();
            path.AddRect(rect);
            return path;
        }

        public static SKSizeI ToSkSizeI(this SKRect rect)
        {
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return new SKSizeI((int)Math.Round(rect.Width), (int)Math.Round(rect.Height));
        }

        /// <summary>
        /// The perspective matrix taking the rectangle (0, 0, box width, box height) onto the quad.
        /// </summary>
        public static SKMatrix CreateTransformationMatrix(SKRect box, SKPoint topLeft, SKPoint topRight, SKPoint bottomRight, SKPoint bottomLeft)
        {
            // Only the box's size is used; its Left and Top are ignored.
            var scale = SKMatrix.CreateScale(1 / box.Width, 1 / box.Height);
            // Maps unit-square corners (0,0), (1,0) and (0,1) onto topLeft, topRight and
            // bottomLeft. These three corners must not be collinear for the inversion below.
            var affine = new SKMatrix
            {
                ScaleX = topRight.X - topLeft.X,
                SkewY = topRight.Y - topLeft.Y,
                SkewX = bottomLeft.X - topLeft.X,
                ScaleY = bottomLeft.Y - topLeft.Y,
                TransX = topLeft.X,
                TransY = topLeft.Y,
                Persp2 = 1,
            };
            affine.TryInvert(out var inverse);
            // (ab.X, ab.Y) is where bottomRight lands in the unit frame of that affine map.
            var ab = inverse.MapPoint(bottomRight);
            var x = ab.X / (ab.X + ab.Y - 1);
            var y = ab.Y / (ab.X + ab.Y - 1);
            // This matrix keeps (0,0), (1,0) and (0,1), and sends (1,1) to (x, y) / (x + y - 1),
            // which works out to ab. For a quad equal to the box, ab is (1,1), so x = y = 1 and
            // the matrix is the identity.
            var perspective = new SKMatrix { ScaleX = x, ScaleY = y, Persp0 = x - 1, Persp1 = y - 1, Persp2 = 1 };
            // PostConcat applies its argument after the receiver: scale to the unit square first,
            // then perspective, then affine onto the quad.
            return scale.PostConcat(perspective).PostConcat(affine);
        }

        /// <summary>
        /// Draws the bitmap into dest, stretched and aligned as asked, and returns where it went.
        /// </summary>
        public static SKRect DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest, BitmapStretch stretch, BitmapAlignment horizontal = BitmapAlignment.Center, BitmapAlignment vertical = BitmapAlignment.Center, SKPaint paint = null)
        {
            if (bitmap == null)
            {
                return SKRect.Empty;
            }

            // Any stretch value the switch does not name keeps these two independent factors, so
            // the aspect ratio can change.
            float scaleX = dest.Width / bitmap.Width, scaleY = dest.Height / bitmap.Height;
            switch (stretch)
            {
                case BitmapStretch.None:
                    scaleX = scaleY = 1;
                    break;
                case BitmapStretch.Uniform:
                    scaleX = scaleY = Math.Min(scaleX, scaleY);
                    break;
                case BitmapStretch.UniformToFill:
                    scaleX = scaleY = Math.Max(scaleX, scaleY);
                    break;
            }

            float width = bitmap.Width * scaleX, height = bitmap.Height * scaleY;
            // A 200x100 bitmap in a 100x100 dest: Uniform scales by 0.5 to 100x50, centred 25
            // below dest.Top. UniformToFill scales by 1 to 200x100, starting 50 left of dest.Left
            // and spilling past dest.
            var rect = SKRect.Create(Align(dest.Left, dest.Width, width, horizontal), Align(dest.Top, dest.Height, height, vertical), width, height);
            canvas.DrawBitmap(bitmap, rect, paint);
            return rect;
        }

        /// <summary>
        /// Every choice of count items, in the order of the source.
        /// </summary>
        public static IEnumerable<T[]> Combinations<T>(this IEnumerable<T> source, int count)
        {
            var items = source.ToList();
            // indices holds the current choice as increasing positions, starting at the first
            // count items.
            var indices = Enumerable.Range(0, count).ToArray();
            // A count of zero, or one larger than the item count, yields nothing.
            while (count > 0 && count <= items.Count)
            {
                yield return indices.Select(i => items[i]).ToArray();

                var position = count - 1;
                // Finds the rightmost position that can still move up; position p can reach at
                // most items.Count - count + p.
                while (position >= 0 && indices[position] == items.Count - count + position)
                {
                    position--;
                }

                if (position < 0)
                {
                    yield break;
                }

                indices[position]++;
                // The positions after the moved one restart just after it, which gives
                // lexicographic order. For four items and count 2: [0,1], [0,2], [0,3], [1,2],
                // [1,3], [2,3].
                for (var i = position + 1; i < count; i++)
                {
                    indices[i] = indices[i - 1] + 1;
                }
            }
        }

        /// <summary>
        /// Combinations of count points whose points lie apart by at least minRelativeDist of the
        /// shorter side of the box around all points. Only the best-scored points that stand apart
        /// from better ones take part (at most 10), so the count of combinations stays small.
        /// </summary>
        public static IEnumerable<IEnumerable<(SKPoint point, float score)>> SignficantCombinations(this IEnumerable<(SKPoint point, float score)> source, int count, float minRelativeDist)
        {
            var items = source.ToList();
            var bounds = items.Select(i => i.point).GetBoundingRectangle() ?? SKRect.Empty;
            // For bounds 100x200 and minRelativeDist 0.1, minDist is 10. Collinear or absent
            // points give a zero side, so minDist is 0 and any point, even a duplicate, passes.
            var minDist = Math.Min(bounds.Width, bounds.Height) * minRelativeDist;

            var significant = new List<(SKPoint point, float score)>();
            // Greedy selection: higher scores claim their spot first, and a lower-scored point
            // near one already taken is skipped. At most 10 are kept, so 4-point combinations
            // number at most 210.
            foreach (var item in items.OrderByDescending(i => i.score))
            {
                if (significant.Count < 10 && significant.All(s => s.point.Dist(item.point) >= minDist))
                {
                    significant.Add(item);
                }
            }

            return significant.Combinations(count);
        }

        /// <summary>
        /// Merges the item into a listed point within threshold (score-weighted position, summed
        /// score), or adds it.
        /// </summary>
        public static void AddOrCollapse(this IList<(SKPoint point, float score)> list, (SKPoint point, float score) item, float threshold)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var (point, score) = list[i];
                // Only the first listed point within threshold absorbs the item, even when others
                // are also close.
                if (point.Dist(item.point) <= threshold)
                {
                    var total = score + item.score;
                    // The weight is the item's share of the summed score, with the midpoint used
                    // when both scores sum to zero. Listed (0,0) with score 3 and item (4,0) with
                    // score 1 give (1,0) with score 4.
                    var weight = total == 0 ? 0.5f : item.score / total;
                    list[i] = (new SKPoint(point.X + ((item.point.X - point.X) * weight), point.Y + ((item.point.Y - point.Y) * weight)), total);
                    return;
                }
            }

            list.Add(item);
        }

        /// <summary>
        /// No four-cornered blob found: the whole image of the given size stands for the page.
        /// </summary>
        public static Blob FixRectangle(this Blob blob, SKSize size)
        {
            // A null blob makes the comparison false, so it also gets the full-image rectangle.
            if (blob?.Points.Count == 4)
            {
                return blob;
            }

            // Corners in the order top-left, top-right, bottom-right, bottom-left.
            return new Blob(new[] { new SKPoint(0, 0), new SKPoint(size.Width, 0), new SKPoint(size.Width, size.Height), new SKPoint(0, size.Height) });
        }

        /// <summary>
        /// Angle between the two lines in degrees, 0 to 180.
        /// </summary>
        public static float AngleBetweenInDegress(this HoughLine line, HoughLine other)
        {
            // The Theta difference in radians is not folded: thetas of 10° and 170° give 160, not
            // 20.
            return (float)(Math.Abs(line.Theta - other.Theta) * 180 / Math.PI);
        }

        /// <summary>
        /// Where the two (infinite) lines cross; far away for parallel lines.
        /// </summary>
        public static SKPoint Intersection(this HoughLine line, HoughLine other)
        {
            SKPoint d1 = line.Point2 - line.Point1, d2 = other.Point2 - other.Point1;
            // A zero cross product means parallel or coincident directions, which never meet at a
            // single point.
            var denominator = Cross(d1, d2);
            if (denominator == 0)
            {
                return new SKPoint(float.MaxValue, float.MaxValue);
            }

            // t is the position along this line's Point1 to Point2. For (0,0)-(2,2) against
            // (0,2)-(2,0): -4 / -8 gives t = 0.5, so the lines cross at (1,1).
            var t = Cross(other.Point1 - line.Point1, d2) / denominator;
            return new SKPoint(line.Point1.X + (t * d1.X), line.Point1.Y + (t * d1.Y));
        }

        public static string ToHex(this byte[] bytes)
        {
            // Two lowercase hex digits per byte.
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        public static byte[] SHA1(string text)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                // Hashes the UTF-8 bytes of the text, giving 20 bytes.
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        public static async Task<string> ToBase64Async(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                // Copies from the stream's current position to its end, holding all the content in
                // memory before encoding.
                await stream.CopyToAsync(memory);
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        /// <summary>
        /// Null for text that is no absolute URI.
        /// </summary>
        public static Uri ToUri(this string text)
        {
            // Surrounding whitespace is ignored, and null or relative text gives null.
            return Uri.TryCreate(text?.Trim(), UriKind.Absolute, out var uri) ? uri : null;
        }

        public static string TrimStart(this string text, string prefix)
        {
            // Repeats are all removed, so "aaab" with prefix "a" gives "b". An empty prefix
            // returns the text unchanged, since removing it could loop forever.
            while (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal))
            {
                text = text.Substring(prefix.Length);
            }

            return text;
        }

        public static string TrimEnd(this string text, string suffix)
        {
            // Mirrors TrimStart from the other end, with ordinal matching.
            while (!string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - suffix.Length);
            }

            return text;
        }

        public static string ReplaceAll(this string text, Regex regex, string replacement)
        {
            return text == null ? null : regex.Replace(text, replacement);
        }

        /// <summary>
        /// Links web addresses (www. ones over https).
        /// </summary>
        public static string DetectAddresses(this string text)
        {
            return Link(text, RegExUtility.WebAddressRegex, m => (m.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "https://" : string.Empty) + m.Value);
        }

        public static string DetectEmails(this string text)
        {
            return Link(text, RegExUtility.EmailRegex, m => "mailto:" + m.Value);
        }

        public static string DetectPhoneNumbers(this string text)
        {
            // Everything but digits and '+' is removed from the href, so "+12 345-67" links to
            // "tel:+1234567", while the shown text keeps its original form.
            return Link(text, RegExUtility.PhoneNumberRegex, m => "tel:" + Regex.Replace(m.Value, @"[^\d+]", string.Empty));
        }

        /// <summary>
        /// Closes void elements, so &lt;br&gt; becomes &lt;br /&gt;.
        /// </summary>
        public static string ReplaceSingleTags(this string text)
        {
            // Null text stays null through ReplaceAll.
            return text.ReplaceAll(RegExUtility.SingleTagRegex, "<$1$2 />");
        }

        private static string Link(string text, Regex regex, Func<Match, string> href)
        {
            // Null or empty text is returned unchanged.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Text inside tags and inside links stays as it is.
            var parts = RegExUtility.TagOrLinkRegex.Split(text);
            for (var i = 0; i < parts.Length; i++)
            {
                if (!RegExUtility.TagOrLinkRegex.IsMatch(parts[i]))
                {
                    // The anchor shows the matched text and takes its href from the caller's
                    // function, so the three Detect methods differ only in pattern and href.
                    parts[i] = regex.Replace(parts[i], m => $"<a href=\"{href(m)}\">{m.Value}</a>");
                }
            }

            // Rejoins the parts with no separator.
            return string.Concat(parts);
        }

        private static float Align(float start, float available, float size, BitmapAlignment alignment)
        {
            switch (alignment)
            {
                case BitmapAlignment.Center:
                    // Start 0, available 100 and size 50 give 25. A size larger than the available
                    // space gives a negative offset, centring the overflow.
                    return start + ((available - size) / 2);
                case BitmapAlignment.End:
                    return start + available - size;
                default:
                    // Start is also used for any alignment value not named above.
                    return start;
            }
        }

        private static double ClockAngle(SKPoint v)
        {
            // Swapping the Atan2 arguments measures the angle from +Y toward +X: (1,0) gives π/2
            // and (0,-1) gives π. Negative results are shifted into [0, 2π), so (-1,0) gives 3π/2.
            var angle = Math.Atan2(v.X, v.Y);
            return angle < 0 ? angle + (2 * Math.PI) : angle;
        }

        private static float Cross(SKPoint a, SKPoint b)
        {
            // The z part of the 3D cross product, positive when b turns counterclockwise from a
            // with y up: (1,0) and (0,1) give 1.
            return (a.X * b.Y) - (a.Y * b.X);
        }

        private static float Dot(SKPoint a, SKPoint b)
        {
            return (a.X * b.X) + (a.Y * b.Y);
        }
    }
}
