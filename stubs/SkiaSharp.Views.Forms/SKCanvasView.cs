// Stand-in for SkiaSharp.Views.Forms (not served here). With no platform renderer, a view paints
// itself: InvalidateSurface (and a new size) raises PaintSurface onto an SKSurface of the view's size
// in pixels, which is kept as LastSnapshot.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKPaintGLSurfaceEventArgs : SKPaintSurfaceEventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, SKImageInfo info)
            : base(surface, info)
        {
        }
    }

    public abstract class SKSurfaceView : View
    {
        public SKSize CanvasSize { get; private set; }

        /// <summary>The image of the last paint (here in place of the screen).</summary>
        public SKImage LastSnapshot { get; private set; }

        public void InvalidateSurface()
        {
            // The surface is the view's Width and Height rounded up, with no density factor.
            // SkiaSharp's renderers size it in device pixels, so a 100-unit view on a density-2
            // screen gets 200 pixels there but 100 here.
            var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            if (info.Width <= 0 || info.Height <= 0)
            {
                return;
            }

            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(info.Width, info.Height);
                Paint(surface, info);
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        private protected abstract void Paint(SKSurface surface, SKImageInfo info);
    }

    public class SKCanvasView : SKSurfaceView
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        private protected override void Paint(SKSurface surface, SKImageInfo info) => OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
    }

    public class SKGLView : SKSurfaceView
    {
        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        protected virtual void OnPaintSurface(SKPaintGLSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>
        /// A GL view paints onto the same CPU raster surface here, while SkiaSharp's SKGLView draws
        /// into an OpenGL render target.
        /// </summary>
        private protected override void Paint(SKSurface surface, SKImageInfo info) => OnPaintSurface(new SKPaintGLSurfaceEventArgs(surface, info));
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }

        public static Color ToFormsColor(this SKColor color)
        {
            return Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);
        }
    }
}
