namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    using System;
    using SkiaSharp;

    /// <summary>
    /// Houghline class.
    /// </summary>
    public sealed class HoughLine : IComparable<HoughLine>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HoughLine"/> class.
        /// </summary>
        /// <param name="theta">The theta value for line.</param>
        /// <param name="r">The r value for line.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="score">The count of points per line.</param>
        public HoughLine(float theta, float r, int width, int height, int score)
        {
            Theta = theta;
            R = r;
            Score = score;

            // Offset that R carries. For 640x480: sqrt(2)*640 = 905.09, truncated to 905, then
            // integer-halved to 452.
            var diag = (int)(Math.Sqrt(2) * Math.Max(height, width)) / 2;
            // The line equation is solved relative to the image centre, not the top-left corner.
            float x0 = width / 2f;
            float y0 = height / 2f;
            var sin = Math.Sin(theta);
            var cos = Math.Cos(theta);

            float x1 = 0;
            float y1 = 0;
            float x2;
            float y2;

            // In the outer theta range cos stays well away from zero, so x is solved for the top
            // and bottom rows. Otherwise sin is used as the divisor and y is solved for the left
            // and right columns.
            if (theta < 0.78539816339744827 || theta > 2.3561944901923448)
            {
                y2 = height - 1;
                // End points are truncated to whole pixels but not clamped, so they can lie
                // outside the image.
                x1 = (int)((((r - diag) - ((y1 - y0) * sin)) / cos) + x0);
                x2 = (int)((((r - diag) - ((y2 - y0) * sin)) / cos) + x0);
            }
            else
            {
                x2 = width - 1;
                y1 = (int)((((r - diag) - ((x1 - x0) * cos)) / sin) + y0);
                y2 = (int)((((r - diag) - ((x2 - x0) * cos)) / sin) + y0);
            }

            Point1 = new SKPoint(x1, y1);
            Point2 = new SKPoint(x2, y2);
        }

        /// <summary>
        /// Gets the theta value.
        /// </summary>
        public float Theta { get; }

        /// <summary>
        /// Gets the R value.
        /// </summary>
        public float R { get; }

        /// <summary>
        /// Gets line score value.
        /// </summary>
        public int Score { get; }

        /// <summary>
        /// Gets the start line point.
        /// </summary>
        public SKPoint Point1 { get; }

        /// <summary>
        /// Gets the end line point.
        /// </summary>
        public SKPoint Point2 { get; }

        /// <summary>
        /// Implements = operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether both sizes are equal.</returns>
        public static bool operator ==(HoughLine left, HoughLine right)
        {
            // Two null operands are equal, and a null operand never equals an instance.
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Implements != operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether both sizes is different.</returns>
        public static bool operator !=(HoughLine left, HoughLine right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implements less then operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether left operand is smaller then right operand.</returns>
        public static bool operator <(HoughLine left, HoughLine right)
        {
            // A null operand ranks below any instance.
            if (left is not null)
            {
                return left.CompareTo(right) < 0;
            }

            return right is not null;
        }

        /// <summary>
        /// Implements less then or equal operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether left operand is smaller or equal then right operand.</returns>
        public static bool operator <=(HoughLine left, HoughLine right)
        {
            if (left is not null)
            {
                return left.CompareTo(right) <= 0;
            }

            return true;
        }

        /// <summary>
        /// Implements greater then operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether left operand is greater then right operand.</returns>
        public static bool operator >(HoughLine left, HoughLine right)
        {
            if (left is not null)
            {
                return left.CompareTo(right) > 0;
            }

            return false;
        }

        /// <summary>
        /// Implements greater then or equal operator.
        /// </summary>
        /// <param name="left">Left operand.</param>
        /// <param name="right">Right operand.</param>
        /// <returns>Whether left operand is greater or equal then right operand.</returns>
        public static bool operator >=(HoughLine left, HoughLine right)
        {
            // A null left operand counts as greater-or-equal only when the right operand is also
            // null.
            if (left is not null)
            {
                return left.CompareTo(right) >= 0;
            }

            return right is null;
        }

        /// <summary>
        /// Determines if instance is 'greater' then other instance.
        /// </summary>
        /// <param name="other">The other instance.</param>
        /// <returns>Whether an instance is greater then the other.</returns>
        public int CompareTo(HoughLine other)
        {
            // Ranking uses Score alone, so lines with equal scores compare as 0 even when Equals
            // returns false.
            return Score - other.Score;
        }

        /// <summary>
        /// Get a value indicating whether the current instance is equal to another object.
        /// </summary>
        /// <param name="obj">The other instance.</param>
        /// <returns>A value indicating whether an instance is equal to another object.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is null)
            {
                return false;
            }

            // A difference below float.Epsilon means the values must match exactly. All five
            // fields take part, so matching scores alone do not make lines equal.
            return obj is HoughLine line &&
                   Math.Abs(Theta - line.Theta) < float.Epsilon &&
                   Math.Abs(R - line.R) < float.Epsilon &&
                   Score == line.Score &&
                   Point1 == line.Point1 &&
                   Point2 == line.Point2;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>An integer that represents the hash code.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // The same five fields as Equals are mixed in, so equal instances give equal
                // hashes.
                var hash = 1430287;

                hash = (hash * 7302013) ^ Theta.GetHashCode();
                hash = (hash * 7302013) ^ R.GetHashCode();
                hash = (hash * 7302013) ^ Score.GetHashCode();
                hash = (hash * 7302013) ^ Point1.GetHashCode();
                hash = (hash * 7302013) ^ Point2.GetHashCode();

                return hash;
            }
        }
    }
}
