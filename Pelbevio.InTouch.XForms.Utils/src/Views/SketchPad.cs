/*
 * A SkiaSharp canvas view that turns TouchEffect events into Sketch calls (Start, AddPoint, Erase,
 * End) and paints the Sketch's current page. Most bindable properties only invalidate the surface
 * on change. A new Sketch also drops the active touch and recomputes IsBlank, which flows out to
 * bindings. One Draw routine paints the screen, image exports and PDF pages, varying only size,
 * alpha and whether the background is drawn. A cached background bitmap is rebuilt when its image
 * or pixel size changes and is freed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Brush = Pelbevio.InTouch.XForms.Utils.Drawing.Brush;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    /// <summary>
    /// The drawing surface of signatures and sketches. Touches draw strokes with Brush (or erase
    /// them, or place Stamp) into the current page of Sketch; the page is drawn over the background
    /// image, the line pattern and the prompt lines. Strokes are kept in units of a page
    /// DrawingWidth wide, so exported images are DrawingWidth pixels wide.
    /// </summary>
    public class SketchPad : SKCanvasView, IDisposable
    {
        /// <summary>
        /// Draw scales strokes by target width over this value, so on a 540-pixel canvas the scale
        /// is 0.5.
        /// </summary>
        public const int DrawingWidth = 1080;

        /// <summary>
        /// Create (below) makes each of these properties repaint the surface when it changes.
        /// </summary>
        public static readonly BindableProperty SketchProperty = Create(nameof(Sketch), typeof(Sketch), null);
        public static readonly BindableProperty BrushProperty = Create(nameof(Brush), typeof(Brush), null);
        public static readonly BindableProperty StampProperty = Create(nameof(Stamp), typeof(Stamp), null);
        public static readonly BindableProperty LinePatternProperty = Create(nameof(LinePattern), typeof(LinePattern), null);
        public static readonly BindableProperty BackgroundImageProperty = Create(nameof(BackgroundImage), typeof(SmartBitmap), null);
        public static readonly BindableProperty DisabledBackgroundImageProperty = Create(nameof(DisabledBackgroundImage), typeof(SmartBitmap), null);
        public static readonly BindableProperty OptionalPromptProperty = Create(nameof(OptionalPrompt), typeof(IEnumerable<string>), null);
        /// <summary>
        /// The default of 255 gives an opaque white ground.
        /// </summary>
        public static readonly BindableProperty EnabledOpacityProperty = Create(nameof(EnabledOpacity), typeof(int), 255);
        public static readonly BindableProperty DisabledOpacityProperty = Create(nameof(DisabledOpacity), typeof(int), 255);
        /// <summary>
        /// OneWayToSource: the pad writes the value through Refresh, and bindings only read it.
        /// </summary>
        public static readonly BindableProperty IsBlankProperty = BindableProperty.Create(nameof(IsBlank), typeof(bool), typeof(SketchPad), true, BindingMode.OneWayToSource);
        public static readonly BindableProperty ToolTypesProperty = BindableProperty.Create(nameof(ToolTypes), typeof(ToolTypes), typeof(SketchPad), ToolTypes.All);
        public static readonly BindableProperty IsMultiTouchProperty = BindableProperty.Create(nameof(IsMultiTouch), typeof(bool), typeof(SketchPad), true);
        /// <summary>
        /// Capture on the touch effect follows this property.
        /// </summary>
        public static readonly BindableProperty IsDraggableProperty = BindableProperty.Create(nameof(IsDraggable), typeof(bool), typeof(SketchPad), false, propertyChanged: (b, o, n) => ((SketchPad)b).touchEffect.Capture = (bool)n);

        private readonly TouchEffect touchEffect = new TouchEffect();
        /// <summary>
        /// Id of the touch that owns the current stroke, or null when none does. Moves and releases
        /// of other ids are ignored.
        /// </summary>
        private long? activeTouch;
        /// <summary>
        /// Set at the press and kept for the rest of that touch, so later moves erase or draw as
        /// the press decided.
        /// </summary>
        private bool erasing;
        /// <summary>
        /// Cache for GetBackground, keyed by the source image and the pixel size it was rendered
        /// at.
        /// </summary>
        private (SmartBitmap Image, int Width, int Height, SKBitmap Bitmap) background;

        public SketchPad()
        {
            // The handler is removed again in Dispose.
            touchEffect.TouchAction += OnTouchAction;
            Effects.Add(touchEffect);
        }

        /// <summary>
        /// Raised when a stroke, an erasing move or a stamp is finished.
        /// </summary>
        public event EventHandler StrokeCompleted;

        public Sketch Sketch { get => (Sketch)GetValue(SketchProperty); set => SetValue(SketchProperty, value); }

        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }

        public Stamp Stamp { get => (Stamp)GetValue(StampProperty); set => SetValue(StampProperty, value); }

        public LinePattern LinePattern { get => (LinePattern)GetValue(LinePatternProperty); set => SetValue(LinePatternProperty, value); }

        public SmartBitmap BackgroundImage { get => (SmartBitmap)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }

        /// <summary>
        /// Shown instead of BackgroundImage while the pad is disabled.
        /// </summary>
        public SmartBitmap DisabledBackgroundImage { get => (SmartBitmap)GetValue(DisabledBackgroundImageProperty); set => SetValue(DisabledBackgroundImageProperty, value); }

        /// <summary>
        /// Lines written in the lower left corner, e.g. the name of the signing person.
        /// </summary>
        public IEnumerable<string> OptionalPrompt { get => (IEnumerable<string>)GetValue(OptionalPromptProperty); set => SetValue(OptionalPromptProperty, value); }

        /// <summary>
        /// Alpha (0 to 255) of the white ground while enabled.
        /// </summary>
        public int EnabledOpacity { get => (int)GetValue(EnabledOpacityProperty); set => SetValue(EnabledOpacityProperty, value); }

        /// <summary>
        /// Alpha of the white ground while disabled; like EnabledOpacity, Draw clamps it to 0 to
        /// 255.
        /// </summary>
        public int DisabledOpacity { get => (int)GetValue(DisabledOpacityProperty); set => SetValue(DisabledOpacityProperty, value); }

        public bool IsBlank { get => (bool)GetValue(IsBlankProperty); set => SetValue(IsBlankProperty, value); }

        /// <summary>
        /// The tools that draw; touches of other tools are ignored.
        /// </summary>
        public ToolTypes ToolTypes { get => (ToolTypes)GetValue(ToolTypesProperty); set => SetValue(ToolTypesProperty, value); }

        /// <summary>
        /// Whether a second finger may start a stroke while one draws.
        /// </summary>
        public bool IsMultiTouch { get => (bool)GetValue(IsMultiTouchProperty); set => SetValue(IsMultiTouchProperty, value); }

        /// <summary>
        /// Whether the pad keeps a touch that leaves it (so a surrounding scroll view does not
        /// take it over).
        /// </summary>
        public bool IsDraggable { get => (bool)GetValue(IsDraggableProperty); set => SetValue(IsDraggableProperty, value); }

        /// <summary>
        /// Every page and history action goes through Change, so IsBlank and the display update
        /// even when Sketch is null.
        /// </summary>
        public void AddPage() => Change(s => s.AddPage());

        public void RemovePage() => Change(s => s.RemovePage());

        public void Next() => Change(s => s.Next());

        public void Prev() => Change(s => s.Prev());

        /// <summary>
        /// The CanUndo check makes Undo on an empty history a no-op; Redo below does the same.
        /// </summary>
        public void Undo() => Change(s => { if (s.CanUndo) s.Undo(); });

        public void Redo() => Change(s => { if (s.CanRedo) s.Redo(); });

        /// <summary>
        /// Removes every page and starts a blank one.
        /// </summary>
        public void Clear() => Change(s => { s.Clear(); s.AddPage(); });

        /// <summary>
        /// The strokes of the current page, scaled to a page width wide.
        /// </summary>
        public SKPath GetScaledPath(float width)
        {
            // Stamp contexts are skipped, so only stroke paths are merged.
            var path = new SKPath();
            foreach (var context in Sketch?.Current?.DrawingContexts.Where(c => c.Stamp == null) ?? Enumerable.Empty<DrawingContext>())
            {
                path.AddPath(context.Path);
            }

            // The scale is width over DrawingWidth, so a width of 270 gives 0.25.
            path.Transform(SKMatrix.CreateScale(width / DrawingWidth, width / DrawingWidth));
            return path;
        }

        /// <summary>
        /// The current page as a JPEG image.
        /// </summary>
        public Task<Stream> GetImageAsync()
        {
            // Encoding runs synchronously on the caller's thread, and the returned Task is already
            // complete. The background is always included.
            return Task.FromResult(Encode(Sketch?.Current, SKEncodedImageFormat.Jpeg, true));
        }

        /// <summary>
        /// One image per page.
        /// </summary>
        public IEnumerable<Task<Stream>> GetImages(SKEncodedImageFormat format, bool withBackground)
        {
            // The page list is copied first, but Select is lazy: each page is encoded only when
            // its task is enumerated, using Ratio and the background as they are then.
            return (Sketch?.Pages.ToList() ?? new List<SketchPage>()).Select(page => Task.FromResult(Encode(page, format, withBackground)));
        }

        /// <summary>
        /// A PDF document with one page per sketch page.
        /// </summary>
        public Task<Stream> GetDocumentAsync(bool withBackground)
        {
            // The stream is not disposed here; it goes back to the caller.
            var stream = new MemoryStream();
            using (var document = SKDocument.CreatePdf(stream))
            {
                foreach (var page in Sketch?.Pages.ToList() ?? new List<SketchPage>())
                {
                    // Page height follows Ratio, so a pad laid out at 540 by 270 gives 1080 by 540
                    // point pages, drawn at full alpha.
                    Draw(document.BeginPage(DrawingWidth, (float)(DrawingWidth * Ratio)), page, DrawingWidth, (int)(DrawingWidth * Ratio), withBackground, 255);
                    document.EndPage();
                }

                // Close finishes the PDF into the stream; the stream is rewound only after that,
                // so the caller reads from its start.
                document.Close();
            }

            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        public void Dispose()
        {
            touchEffect.TouchAction -= OnTouchAction;
            // Only the cached bitmap is released, not BackgroundImage itself.
            background.Bitmap?.Dispose();
            background = default;
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            // e.Info gives the size in pixels, which can differ from Width in layout units; Draw
            // scales strokes to the pixel width.
            Draw(e.Surface.Canvas, Sketch?.Current, e.Info.Width, e.Info.Height, true, IsEnabled ? EnabledOpacity : DisabledOpacity);
            base.OnPaintSurface(e);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // An unbounded width falls back to DrawingWidth. Height follows the background ratio,
            // capped by the height constraint.
            var width = double.IsInfinity(widthConstraint) ? DrawingWidth : widthConstraint;
            return new SizeRequest(new Size(width, Math.Min(heightConstraint, width * BackgroundRatio)));
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SketchProperty.PropertyName)
            {
                // Forgets the old sketch's touch so its remaining moves do not reach the new
                // sketch.
                activeTouch = null;
                Refresh();
            }
            else if (propertyName == IsEnabledProperty.PropertyName)
            {
                // Enabled state picks the alpha and possibly the disabled background, so only a
                // repaint is needed.
                InvalidateSurface();
            }
        }

        /// <summary>
        /// Height over width of the drawing: that of the laid-out pad, else of the background.
        /// </summary>
        private double Ratio => Width > 0 && Height > 0 ? Height / Width : BackgroundRatio;

        /// <summary>
        /// Prefers BackgroundImage, then DisabledBackgroundImage, then SmartBitmap's default ratio.
        /// </summary>
        private double BackgroundRatio => (BackgroundImage ?? DisabledBackgroundImage)?.Ratio ?? SmartBitmap.DefaultRatio;

        private static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SketchPad), defaultValue, propertyChanged: (b, o, n) => ((SketchPad)b).InvalidateSurface());
        }

        private void Change(Action<Sketch> change)
        {
            if (Sketch != null)
            {
                change(Sketch);
            }

            // Runs even without a Sketch, so IsBlank becomes true.
            Refresh();
        }

        private void Refresh()
        {
            IsBlank = Sketch?.IsBlank ?? true;
            InvalidateSurface();
        }

        private void OnTouchAction(object sender, TouchActionEventArgs args)
        {
            var sketch = Sketch;
            // Tool type None always passes; any other tool must be among the ToolTypes flags. A
            // zero Width is refused because Width is passed to every Sketch call as the page
            // width.
            if (!IsEnabled || sketch == null || Width <= 0 || (args.ToolType != ToolTypes.None && (ToolTypes & args.ToolType) == 0))
            {
                return;
            }

            var point = new SKPoint((float)args.Location.X, (float)args.Location.Y);
            var width = (float)Width;
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    // In single-touch mode a second press is refused. In multi-touch mode the new
                    // finger takes over, and End closes the previous stroke first.
                    if (activeTouch != null && !IsMultiTouch)
                    {
                        return;
                    }

                    sketch.End();
                    activeTouch = args.Id;
                    // Erasing comes either from an eraser tool or from a brush in erase mode; a
                    // stamp takes precedence over painting.
                    erasing = args.ToolType == ToolTypes.Eraser || Brush?.Mode == DrawMode.Erase;
                    if (erasing)
                    {
                        sketch.Erase(Brush ?? new Brush(), point, width);
                    }
                    else if (Stamp != null)
                    {
                        sketch.Start(Stamp, point, width);
                    }
                    else if (Brush?.Mode == DrawMode.Paint)
                    {
                        sketch.Start(Brush, point, width);
                    }
                    else
                    {
                        // With no tool to apply, the touch is not tracked, so its moves and
                        // release are ignored.
                        activeTouch = null;
                    }

                    break;

                case TouchActionType.Moved when args.Id == activeTouch:
                    if (erasing)
                    {
                        sketch.Erase(Brush ?? new Brush(), point, width);
                    }
                    else if (Stamp == null)
                    {
                        // With a stamp set, moves add nothing.
                        sketch.AddPoint(point, width);
                    }

                    break;

                case TouchActionType.Released when args.Id == activeTouch:
                case TouchActionType.Cancelled when args.Id == activeTouch:
                    if (erasing)
                    {
                        sketch.Erase(Brush ?? new Brush(), point, width);
                    }
                    else if (Stamp == null)
                    {
                        sketch.AddPoint(point, width, true);
                    }

                    sketch.End();
                    activeTouch = null;
                    // Refresh runs before the event, so handlers see the updated IsBlank; the
                    // return skips the second Refresh at the end.
                    Refresh();
                    StrokeCompleted?.Invoke(this, EventArgs.Empty);
                    return;

                // Other touch types, and moves or releases of touches that are not active, end
                // here without a repaint.
                default:
                    return;
            }

            Refresh();
        }

        private Stream Encode(SketchPage page, SKEncodedImageFormat format, bool withBackground)
        {
            // Height comes from Ratio, so a pad laid out at 400 by 600 exports at 1080 by 1620
            // pixels.
            var info = new SKImageInfo(DrawingWidth, (int)(DrawingWidth * Ratio));
            using (var surface = SKSurface.Create(info))
            {
                Draw(surface.Canvas, page, info.Width, info.Height, withBackground, 255);
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format, SmartBitmap.HighQuality.Quality))
                {
                    // Copies the encoded bytes into a new stream, which outlives the disposed
                    // data, image and surface.
                    return new MemoryStream(data.ToArray());
                }
            }
        }

        private void Draw(SKCanvas canvas, SketchPage page, int width, int height, bool withBackground, int alpha)
        {
            // Alpha is clamped before the byte cast, so 300 becomes 255 instead of wrapping to 44.
            canvas.Clear(SKColors.White.WithAlpha((byte)Math.Max(0, Math.Min(255, alpha))));
            var scale = (float)width / DrawingWidth;
            if (withBackground)
            {
                canvas.DrawBitmap(GetBackground(width, height), new SKRect(0, 0, width, height), BitmapStretch.Uniform);
                DrawLines(canvas, width, height, scale);
                DrawPrompt(canvas, height);
            }

            // Save and Restore limit the scale to the strokes, so the background, lines and prompt
            // stay in pixel units.
            canvas.Save();
            canvas.Scale(scale);
            foreach (var context in page?.DrawingContexts.ToList() ?? new List<DrawingContext>())
            {
                if (context.Stamp != null)
                {
                    // A stamp is centred on the last point of its context's path.
                    DrawStamp(canvas, context.Stamp, context.Path.LastPoint);
                }
                else if (context.Brush != null)
                {
                    canvas.DrawPath(context.Path, context.Brush.Paint);
                }
            }

            canvas.Restore();
        }

        private void DrawLines(SKCanvas canvas, int width, int height, float scale)
        {
            var pattern = LinePattern;
            // Nothing is drawn without a brush; a gap of zero or less is refused, because the loop
            // below advances by the gap.
            if (pattern?.Brush == null || pattern.Gap <= 0)
            {
                return;
            }

            for (var y = (float)pattern.Padding.Top * scale; y <= height - (pattern.Padding.Bottom * scale); y += pattern.Gap * scale)
            {
                canvas.DrawLine((float)pattern.Padding.Left * scale, y, width - ((float)pattern.Padding.Right * scale), y, pattern.Brush.Paint);
            }
        }

        private void DrawPrompt(SKCanvas canvas, int height)
        {
            var lines = OptionalPrompt?.Where(l => !string.IsNullOrEmpty(l)).ToList() ?? new List<string>();
            // Text size is a fourteenth of the canvas height.
            using (var paint = new SKPaint { Color = SKColors.Gray, IsAntialias = true, TextSize = height / 14f })
            {
                for (var i = 0; i < lines.Count; i++)
                {
                    canvas.DrawText(lines[i], paint.TextSize / 2, height - ((lines.Count - i - 0.5f) * paint.TextSize * 1.2f), paint);
                }
            }
        }

        private static void DrawStamp(SKCanvas canvas, Stamp stamp, SKPoint center)
        {
            canvas.DrawCircle(center, stamp.Size, stamp.Paint);
            // A clone is used so the stamp's own paint keeps its style for the circle.
            using (var text = stamp.Paint.Clone())
            {
                text.Style = SKPaintStyle.Fill;
                text.TextSize = stamp.TextSize;
                text.TextAlign = SKTextAlign.Center;
                // Lowering the baseline by a third of the text size roughly centres the sign on
                // the circle.
                canvas.DrawText(stamp.Sign ?? string.Empty, center.X, center.Y + (stamp.TextSize / 3), text);
            }
        }

        private SKBitmap GetBackground(int width, int height)
        {
            // The disabled image is used only while disabled, and only when it is set.
            var image = !IsEnabled && DisabledBackgroundImage != null ? DisabledBackgroundImage : BackgroundImage;
            // Images are compared by reference, and the bitmap is rebuilt only when the image or
            // pixel size changes.
            if (background.Image != image || background.Width != width || background.Height != height)
            {
                background.Bitmap?.Dispose();
                // The bitmap is rendered at the exact pixel size; a null image leaves a null
                // bitmap cached.
                background = (image, width, height, image?.GetBitmap(width, height, SmartBitmap.DefaultQuality));
            }

            return background.Bitmap;
        }
    }
}
