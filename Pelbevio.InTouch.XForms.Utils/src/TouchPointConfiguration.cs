/*
 * Holds the drawing and zoom settings for a touch point as mutable properties, with three shared
 * presets, Big, Small and Micro, built from the default constants. The presets differ in radius
 * and stroke width, and only Micro turns off zooming during drag. All three use accent-based
 * colors and share the same zoom factor, zoom radius, offsets and pointer radius. Because each
 * preset is a single static instance with setters, changing a property on one changes it for every
 * user of that preset.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils
{
    public sealed class TouchPointConfiguration
    {
        public const int DefaultBigRadius = 30;
        public const int DefaultSmallRadius = 15;
        public const int DefaultMicroRadius = 10;
        public const int DefaultBigStrokeWidth = 5;
        public const int DefaultSmallStrokeWidth = 2;
        public const int DefaultMicroStrokeWidth = 1;
        public const float DefaultZoomFactor = 2.5f;
        public const int DefaultZoomRadius = 90;
        public const int DefaultZoomOffsetX = 0;
        /// <summary>
        /// A negative Y offset places the zoom glass above the touch center, since SkiaSharp's Y
        /// axis grows downward.
        /// </summary>
        public const int DefaultZoomOffsetY = -90;
        public const int DefaultPointerRadius = 7;

        /// <summary>
        /// Alpha 127 of 255 makes the fill about half transparent, while the stroke color below
        /// keeps the accent fully opaque.
        /// </summary>
        public static SKColor DefaultFillColor { get; } = Color.Accent.ToSKColor().WithAlpha(127);

        public static SKColor DefaultStrokeColor { get; } = Color.Accent.ToSKColor();

        public static TouchPointConfiguration Big { get; } = new TouchPointConfiguration
        {
            Radius = DefaultBigRadius, StrokeWidth = DefaultBigStrokeWidth,
            FillColor = DefaultFillColor, StrokeColor = DefaultStrokeColor,
            ZoomDuringDrag = true, ZoomFactor = DefaultZoomFactor, ZoomRadius = DefaultZoomRadius,
            ZoomOffsetX = DefaultZoomOffsetX, ZoomOffsetY = DefaultZoomOffsetY, PointerRadius = 7
        };

        public static TouchPointConfiguration Small { get; } = new TouchPointConfiguration
        {
            Radius = DefaultSmallRadius, StrokeWidth = DefaultSmallStrokeWidth,
            FillColor = DefaultFillColor, StrokeColor = DefaultStrokeColor,
            ZoomDuringDrag = true, ZoomFactor = DefaultZoomFactor, ZoomRadius = DefaultZoomRadius,
            ZoomOffsetX = DefaultZoomOffsetX, ZoomOffsetY = DefaultZoomOffsetY, PointerRadius = 7
        };

        public static TouchPointConfiguration Micro { get; } = new TouchPointConfiguration
        {
            Radius = DefaultMicroRadius, StrokeWidth = DefaultMicroStrokeWidth,
            FillColor = DefaultFillColor, StrokeColor = DefaultStrokeColor,
            ZoomDuringDrag = false, ZoomFactor = DefaultZoomFactor, ZoomRadius = DefaultZoomRadius,
            ZoomOffsetX = DefaultZoomOffsetX, ZoomOffsetY = DefaultZoomOffsetY, PointerRadius = 7
        };

        public int Radius { get; set; }

        public int StrokeWidth { get; set; }

        public SKColor FillColor { get; set; }

        public SKColor StrokeColor { get; set; }

        public bool ZoomDuringDrag { get; set; }

        public float ZoomFactor { get; set; }

        /// <summary>
        /// Radius of the zoomed glass on screen.
        /// </summary>
        public int ZoomRadius { get; set; }

        /// <summary>
        /// X offset of the zoom glass center relative to the touch center
        /// </summary>
        public int ZoomOffsetX { get; set; }

        /// <summary>
        /// Y offset of the zoom glass center relative to the touch center
        /// </summary>
        public int ZoomOffsetY { get; set; }

        public int PointerRadius { get; set; }
    }
}
