/*
 * Draws a draggable touch point on a SkiaSharp canvas: a filled and stroked circle normally, or,
 * while dragged with ZoomDuringDrag set, a circular magnified view of the bitmap around the point.
 */
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    public sealed class TouchPoint : TouchablePoint
    {
        public TouchPoint(TouchPointConfiguration config, SKPoint center) : base(config, center)
        {
        }

        public TouchPoint(TouchPointConfiguration config, params TouchPoint[] touchPoints) : this(config, touchPoints.ToList())
        {
        }

        public TouchPoint(TouchPointConfiguration config, IEnumerable<TouchPoint> touchPoints) : base(config, touchPoints)
        {
        }

        public void Draw(SKCanvas canvas, SKRect display, SKBitmap bitmap)
        {
            if (IsBeingDragged && Config.ZoomDuringDrag)
            {
                float zoomCenterX = (Center.X + Config.ZoomOffsetX ) / Config.ZoomFactor;
                float zoomCenterY = (Center.Y + Config.ZoomOffsetY) / Config.ZoomFactor;

                // Together with the canvas scale, these offsets move the image point under Center
                // to Center plus the zoom offset, where the clip circle sits. Example: with
                // ZoomFactor 2, Center.X 100 and offset 0, display shifts by (100 - 200) / 2 =
                // -50, so image x 100 is drawn at (100 - 50) * 2 = 100.
                display.Offset((Center.X - Config.ZoomFactor * Center.X) / Config.ZoomFactor, (Center.Y - Config.ZoomFactor * Center.Y) / Config.ZoomFactor);

                display.Offset(Config.ZoomOffsetX / Config.ZoomFactor, Config.ZoomOffsetY / Config.ZoomFactor);
                // Save and Restore confine the scale and the clip to the magnifier.
                canvas.Save();
                canvas.Scale(Config.ZoomFactor);

                using (SKPath zoomCircle = new SKPath())
                {
                    zoomCircle.AddCircle(zoomCenterX, zoomCenterY, Config.ZoomRadius / Config.ZoomFactor);
                    canvas.ClipPath(zoomCircle);
                    canvas.DrawBitmap(bitmap, display, BitmapStretch.Uniform, BitmapAlignment.Center, BitmapAlignment.Center);
                }

                canvas.DrawCircle(zoomCenterX, zoomCenterY, Config.PointerRadius / Config.ZoomFactor, FillPaint);
                canvas.Restore();
            }
            else
            {
                canvas.DrawCircle(Center.X, Center.Y, Config.Radius, FillPaint);
                canvas.DrawCircle(Center.X, Center.Y, Config.Radius, StrokePaint);
            }
        }
    }
}
