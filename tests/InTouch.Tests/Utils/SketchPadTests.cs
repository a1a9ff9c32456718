/*
 * Drives a sketch pad through its attached touch effect, as the platform would, and checks the
 * sketch it fills. The checks cover counted strokes, undo and redo, image export and selective
 * erasing. Each test lays out a fresh 540 by 270 pad bound to its own sketch.
 */
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using Brush = Pelbevio.InTouch.XForms.Utils.Drawing.Brush;

namespace InTouch.Tests.Utils
{
    public class SketchPadTests
    {
        private static SketchPad CreatePad(Sketch sketch)
        {
            var pad = new SketchPad { Sketch = sketch, Brush = new Brush { StrokeWidth = 8 } };
            pad.Layout(new Rectangle(0, 0, 540, 270));
            return pad;
        }

        // The platform's touch effect reports a finger (or another tool) going down, moving and up.
        private static void Stroke(SketchPad pad, ToolTypes tool, params Point[] points)
        {
            var touch = pad.Effects.OfType<TouchEffect>().Single();
            for (var i = 0; i < points.Length; i++)
            {
                // The first point is reported as Pressed, the last as Released and any in between
                // as Moved. With a single point only Pressed is sent, because the first case is
                // tested first.
                var type = i == 0 ? TouchActionType.Pressed : i == points.Length - 1 ? TouchActionType.Released : TouchActionType.Moved;
                touch.OnTouchAction(pad, new TouchActionEventArgs(1, type, points[i], true, tool));
            }
        }

        [Fact]
        public async Task DrawnStrokesCanBeUndoneRedoneAndSavedAsImage()
        {
            var sketch = new Sketch();
            var pad = CreatePad(sketch);
            var completed = 0;
            pad.StrokeCompleted += (s, e) => completed++;

            Stroke(pad, ToolTypes.Finger, new Point(50, 50), new Point(150, 60), new Point(250, 70), new Point(350, 80));
            Assert.Equal(1, completed);
            Assert.Single(sketch.Current.DrawingContexts);
            Assert.False(pad.IsBlank);

            pad.Undo();
            Assert.True(pad.IsBlank);
            Assert.True(sketch.CanRedo);
            pad.Redo();
            Assert.False(pad.IsBlank);

            // The image is 1080 pixels wide, twice the pad, in the pad's proportions.
            using var image = SKBitmap.Decode(await pad.GetImageAsync());
            Assert.Equal(new SKSizeI(1080, 540), image.Info.Size);
            // The export doubles pad coordinates. Pixel (400, 130) is pad point (200, 65), which
            // lies on the stroke between (150, 60) and (250, 70), so it is dark. Pixel (400, 400)
            // is pad point (200, 200), far from the stroke, so it stays near white.
            Assert.True(image.GetPixel(400, 130).Red < 128);
            Assert.True(image.GetPixel(400, 400).Red > 240);
        }

        [Fact]
        public void TheEraserRemovesTheStrokesItCrossesOnly()
        {
            var sketch = new Sketch();
            var pad = CreatePad(sketch);
            // A stamp is placed with a single press at (400, 200), away from the line drawn next.
            // The stamp is cleared before that line is drawn.
            pad.Stamp = new Stamp { Sign = "X" };
            Stroke(pad, ToolTypes.Finger, new Point(400, 200));
            pad.Stamp = null;
            Stroke(pad, ToolTypes.Finger, new Point(50, 50), new Point(150, 50), new Point(250, 50));

            // The eraser crosses the line at x = 100 between y 20 and 80 but stays far from the
            // stamp, so only the stamp's context must remain.
            Stroke(pad, ToolTypes.Eraser, new Point(100, 20), new Point(100, 80));

            Assert.NotNull(sketch.Current.DrawingContexts.Single().Stamp);
        }
    }
}
