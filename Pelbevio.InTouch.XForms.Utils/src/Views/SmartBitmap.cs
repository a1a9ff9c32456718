/*
 * Loads an image from a Xamarin.Forms stream or file source and decodes it with SkiaSharp. It
 * either reports the image's height-to-width ratio or produces an SKBitmap that is scaled down to
 * a requested size and turned to match the encoded origin. Ratio and GetBitmap each open their own
 * stream through GetStream, so a StreamImageSource is asked for a new stream on every call.
 * GetBitmap converts the requested size with the profile's Scale, GetBitmapFromStream decodes and
 * shrinks the image, and AutoOrient rotates the result last. Stream and decode failures become
 * null or DefaultRatio at several points.
 */
using System;
using System.IO;
using System.Threading;
using Pelbevio.Mobile.Common.Logger;
using SkiaSharp;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    public sealed class SmartBitmap
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SmartBitmap));

        /// <summary>
        /// Height-to-width ratio that Ratio reports when there is no source, when the image can't
        /// be read, or when its size is empty.
        /// </summary>
        public const double DefaultRatio = 0.4545;

        /// <summary>
        /// The four presets share their first argument. The Opaque variants differ only in passing
        /// true as the last argument, and the High variants use SKFilterQuality.High and 1 where
        /// the others use Medium and 0.92f.
        /// </summary>
        public static ImageQualityProfile DefaultQuality { get; } = new ImageQualityProfile(92,
            SKFilterQuality.Medium, 0.92f, false);

        
        public static ImageQualityProfile DefaultOpaqueQuality { get; } = new ImageQualityProfile(92,
            SKFilterQuality.Medium, 0.92f, true);

        
        public static ImageQualityProfile HighQuality { get; } = new ImageQualityProfile(92,
            SKFilterQuality.High, 1, false);

        
        public static ImageQualityProfile HighOpaqueQuality { get; } = new ImageQualityProfile(92,
            SKFilterQuality.High, 1, true);

        /// <summary>
        /// Cached ratio. While it is 0 the getter recomputes it, so a computed value is reused on
        /// later calls.
        /// </summary>
        private double ratio;

        public SmartBitmap(ImageSource source)
        {
            Source = source;
        }

        public bool IsEmpty => Source == null;

        public double Ratio
        {
            get
            {
                if (ratio > 0)
                    return ratio;

                if (IsEmpty)
                {
                    ratio = DefaultRatio;
                    return ratio;
                }
                
                try
                {
                    using (Stream stream = GetStream())
                    using (SKManagedStream mStream = new SKManagedStream(stream))
                    using (SKCodec codec = SKCodec.Create(mStream))
                    {
                        // Only the codec header is read for the size, and a null codec gives an
                        // empty SKImageInfo and so DefaultRatio. Example: a 1200x800 image gives
                        // 800 / 1200 ≈ 0.667.
                        var info = codec?.Info ?? new SKImageInfo();
                        ratio = info.IsEmpty ? DefaultRatio : info.Height / (double)info.Width;
                    }
                }
                catch (Exception e)
                {
                    // A read or decode error is logged and falls back to DefaultRatio, which is
                    // then cached like a real ratio.
                    ratio = DefaultRatio;
                    log.Error(e);
                }

                return ratio;
            }
        }

        private ImageSource Source { get; }

        public SKBitmap GetBitmap(int width = 0, int height = 0, ImageQualityProfile profile = null)
        {
            if (IsEmpty)
                return null;

            // Without a profile both sizes become 0, which GetBitmapFromStream treats as full
            // size. Example: width 1000 with Scale 0.92 gives 920.
            int aWidth = (int)(width * (profile?.Scale ?? 0));
            int aHeight = (int)(height * (profile?.Scale ?? 0));
            using (Stream stream = GetStream())
                return GetBitmapFromStream(stream, aWidth, aHeight, profile);
        }

        /// <summary>
        /// Decodes the whole image at its encoded size, then resizes only when the target is
        /// smaller. The aspect ratio comes from whichever dimension was requested, and width wins
        /// when both are.
        /// </summary>
        private static SKBitmap GetBitmapFromStream(Stream stream, int width, int height, ImageQualityProfile profile)
        {
            if (stream == null)
                return null;

            using (SKManagedStream skStream = new SKManagedStream(stream))
            using (SKData skData = SKData.Create(skStream))
            using (SKCodec codec = SKCodec.Create(skData))
            {
                if (codec == null)
                    return null;

                SKImageInfo encodedInfo = codec.Info;

                int encodedWidth = encodedInfo.Width;
                int encodedHeight = encodedInfo.Height;

                // Clamping means the bitmap is never enlarged. A request of 0 or less stays at or
                // below 0 and counts as unspecified.
                width = Math.Min(width, encodedWidth);
                height = Math.Min(height, encodedHeight);

                // Example: an encoded 4000x3000 image with width 800 and height 0 gives height 800
                // / 4000 * 3000 = 600. With both at 0, the full 4000x3000 is kept.
                if (width <= 0 && height <= 0)
                {
                    width = encodedWidth;
                    height = encodedHeight;
                }
                else if (width > 0)
                    height = (int)((float)width / encodedWidth * encodedHeight);
                else
                    width = (int)((float)height / encodedHeight * encodedWidth);

                SKImageInfo info = new SKImageInfo(encodedWidth, encodedHeight, SKImageInfo.PlatformColorType,
                    profile?.IsOpaque == true ? SKAlphaType.Opaque : SKAlphaType.Premul);

                SKBitmap source = SKBitmap.Decode(codec, info);
                // When a dimension reaches the encoded size there is nothing to shrink, so the
                // full decode is returned, still oriented. A null decode passes through AutoOrient
                // as null.
                if (width >= encodedWidth ||
                    height >= encodedHeight ||
                    source == null)
                {
                    return AutoOrient(source, codec.EncodedOrigin);
                }

                // The full-size decode is disposed once Resize has made the smaller copy. A
                // missing profile filter defaults to High.
                using (source)
                {
                    SKImageInfo resizeInfo = new SKImageInfo(width, height, SKImageInfo.PlatformColorType,
                        profile?.IsOpaque == true ? SKAlphaType.Opaque : SKAlphaType.Premul);

                    return AutoOrient(source.Resize(resizeInfo,
                        profile?.FilterQuality ?? SKFilterQuality.High), codec.EncodedOrigin);
                }
            }
        }

        /// <summary>
        /// For the three rotated origins this draws into a new bitmap and disposes the input. For
        /// any other origin it returns the input unchanged, and any exception gives null.
        /// </summary>
        private static SKBitmap AutoOrient(SKBitmap bitmap, SKEncodedOrigin origin)
        {
            if (bitmap == null)
                return null;

            try
            {
                switch (origin)
                {
                    case var _ when origin == SKEncodedOrigin.BottomRight:
                    {
                        var rotated = new SKBitmap(bitmap.Width, bitmap.Height, false);
                        using (var surface = new SKCanvas(rotated))
                        using (bitmap)
                        {
                            surface.RotateDegrees(180, rotated.Width / 2, rotated.Height / 2);
                            surface.DrawBitmap(bitmap, 0, 0);
                        }
                        return rotated;
                    }
                    case var _ when origin == SKEncodedOrigin.RightTop:
                    {
                        // Quarter turns swap width and height. Translating before the turn puts
                        // the rotated image back inside the new canvas.
                        var rotated = new SKBitmap(bitmap.Height, bitmap.Width, false);
                        using (var surface = new SKCanvas(rotated))
                        using (bitmap)
                        {
                            surface.Translate(rotated.Width, 0);
                            surface.RotateDegrees(90);
                            surface.DrawBitmap(bitmap, 0, 0);
                        }
                        return rotated;
                    }
                    case var _ when origin == SKEncodedOrigin.LeftBottom:
                    {
                        var rotated = new SKBitmap(bitmap.Height, bitmap.Width, false);
                        using (var surface = new SKCanvas(rotated))
                        using (bitmap)
                        {
                            surface.Translate(0, rotated.Height);
                            surface.RotateDegrees(270);
                            surface.DrawBitmap(bitmap, 0, 0);
                        }
                        return rotated;
                    }

                    default:
                        return bitmap;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a new stream for stream or file sources, and null for other source types or on
        /// error. Callers dispose it.
        /// </summary>
        private Stream GetStream()
        {
            if (IsEmpty)
                return null;

            CancellationToken cancellationToken = CancellationToken.None;
            try
            {
                switch (Source)
                {
                    case StreamImageSource streamSource:
                        // Blocks the calling thread until the source's stream task completes.
                        return streamSource.Stream(cancellationToken).Result;
                    case FileImageSource fileSource:
                        return File.OpenRead(fileSource.File);
                    default:
                        return null;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
