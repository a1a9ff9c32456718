/*
 * Bundles immutable image output settings: an integer quality, a SkiaSharp filter quality, a scale
 * factor and an opacity flag. They default to 92, Medium, 0.92 and not opaque.
 */
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    public sealed class ImageQualityProfile
    {
        public ImageQualityProfile(
            int quality = 92,
            SKFilterQuality filterQuality = SKFilterQuality.Medium,
            float scale = 0.92f,
            bool isOpaque = false)
        {
            Quality = quality;
            FilterQuality = filterQuality;
            Scale = scale;
            IsOpaque = isOpaque;
        }

        public int Quality { get; }
        public SKFilterQuality FilterQuality { get; }
        public float Scale { get; }
        public bool IsOpaque { get; }
    }
}
