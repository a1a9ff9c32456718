/*
 * Checks the document corner search on a synthetic photo. A white quadrilateral is painted over
 * fixed-seed gray noise, copied to 8-bit gray and run through a three-stage filter chain. The
 * resulting points must match the drawn corners in order, each within 10 pixels.
 */
using System;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using SkiaSharp;
using Xunit;

namespace InTouch.Tests.Utils
{
    public class DocumentDetectionTests
    {
        [Fact]
        public void FindsTheCornersOfAPaperOnADarkTable()
        {
            // A sheet lying slightly turned on a dark grainy table, as the document scan photographs it.
            var corners = new[] { new SKPoint(80, 60), new SKPoint(330, 75), new SKPoint(315, 250), new SKPoint(70, 235) };
            using var photo = new SKBitmap(400, 300);
            // The fixed seed makes the noise identical on every run. Shades run from 30 to 69
            // because the upper bound of Next is exclusive.
            var grain = new Random(7);
            for (var y = 0; y < 300; y++)
            {
                for (var x = 0; x < 400; x++)
                {
                    var shade = (byte)grain.Next(30, 70);
                    photo.SetPixel(x, y, new SKColor(shade, shade, shade));
                }
            }

            using (var canvas = new SKCanvas(photo))
            using (var sheet = new SKPath())
            using (var paper = new SKPaint { Color = SKColors.White, IsAntialias = true })
            {
                sheet.AddPoly(corners);
                canvas.DrawPath(sheet, paper);
            }

            // The filter chain receives a one-channel Gray8 copy of the painted photo.
            using var gray = photo.Copy(SKColorType.Gray8);
            using var filter = new Filter<Blob>();
            filter.Add(new Canny());
            filter.Add(new HoughTransform());
            filter.Add(new BlobDetector());
            filter.Process(gray);

            // Top left, top right, bottom right, bottom left.
            var found = filter.GetResult().Points;
            Assert.Equal(4, found.Count);
            for (var i = 0; i < 4; i++)
            {
                // Each found corner is compared with the drawn corner at the same index, so both
                // order and position must agree.
                Assert.True(SKPoint.Distance(corners[i], found[i]) < 10, $"corner {i}: {found[i]} for {corners[i]}");
            }
        }
    }
}
