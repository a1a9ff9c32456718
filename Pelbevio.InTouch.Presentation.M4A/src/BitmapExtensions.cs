using Android.Graphics;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Extension methods for Bitmap.
    /// </summary>
    public static class BitmapExtensions
    {
        /// <summary>
        /// Erstellt eine kleinere Bitmap aus einem Dateipfad.
        /// </summary>
        /// <param name="filePath">String für das Bild.</param>
        /// <param name="thumbnailWidth">Thumbnail Breite.</param>
        /// <param name="thumbnailHeight">Thumbnail Höhe.</param>
        /// <returns>Bitmap oder null, falls der Bitmap nicht erstellt werden kann.</returns>
        public static Bitmap CreateBitmapThumbnail(this string filePath, int thumbnailWidth, int thumbnailHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            // With InJustDecodeBounds set this call allocates no pixels and its return value is
            // ignored; it only fills OutWidth and OutHeight on the options.
            BitmapFactory.DecodeFile(filePath, options);

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, thumbnailWidth, thumbnailHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            // The same options object is reused, so the sample size computed above applies; the
            // result can be null if the file cannot be decoded.
            return BitmapFactory.DecodeFile(filePath, options);
        }

        /// <summary>
        /// Returns a power of two that keeps both halved dimensions above the request. Example:
        /// 4000x3000 to 500x400 gives 2, then 4 (1000&gt;500, 750&gt;400 at 2; at 4, 500 is not
        /// above 500), so the decode is 1000x750.
        /// </summary>
        private static int CalculateInSampleSize(BitmapFactory.Options options, int thumbnailWidth, int thumbnailHeight)
        {
            // Raw height and width of image
            int width = options.OutWidth;
            int height = options.OutHeight;
            int inSampleSize = 1;

            // Images already within the requested size keep a sample size of 1 and are never
            // upscaled.
            if (width > thumbnailWidth || height > thumbnailHeight)
            {
                // Calculate half of height and width
                int halfWidth = width / 2;
                int halfHeight = height / 2;

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfWidth / inSampleSize) > thumbnailWidth
                       && (halfHeight / inSampleSize) > thumbnailHeight)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }
    }
}
