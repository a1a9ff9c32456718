/*
 * Draws a hand-drawn signature from a sketch pad onto a PDF page so that it lands where the user
 * saw it in an in-app PDF web view. WebViewCoordinates parses the viewer's scroll, size, scale,
 * rotation and page state from a comma-separated string the web view returns.
 * CalculateRelativeParameters turns that state into page offsets and view-to-page ratios, which
 * DrawSignature uses to rotate, translate and scale the path before stroking it. A coordinates
 * object must come from CalculateViewportCoordinatesAsync, since that is the only place that sets
 * its page index and scale.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using SkiaSharp;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using Thickness = Xamarin.Forms.Thickness;

namespace Pelbevio.InTouch.XForms.ViewModels.Utils.Pdf
{
    public static class PdfSignatureDrawer
    {
        /// <summary>
        /// 4/3 is the ratio of CSS pixels (96 per inch) to PDF points (72 per inch), so dividing by
        /// it converts view pixels to points: 300 px becomes 225 pt.
        /// </summary>
        public const float PointToPixelRatio = 1.3333334f;

        public static void DrawSignature(SketchPad sketchPad, PdfDocument document, WebViewCoordinates coordinates, int offsetToCurrentPage)
        {
            // The target page is the viewer's current page plus offsetToCurrentPage, which may be
            // negative; an index outside the document draws nothing.
            if (coordinates.CurrentPageIndex + offsetToCurrentPage >= document.PageCount ||
                coordinates.CurrentPageIndex + offsetToCurrentPage < 0)
            {
                return;
            }

            PdfPage page = document.Pages[coordinates.CurrentPageIndex + offsetToCurrentPage];

            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            {
                // Undoes the viewer's page rotation by rotating the drawing space the opposite way
                // around the page centre.
                gfx.RotateAtTransform(-coordinates.PageRotation, new XPoint(page.Width.Point / 2f, page.Height.Point / 2f));

                double[] relativeParams = coordinates.CalculateRelativeParameters(document);
                double relativeX = relativeParams[0];
                double relativeY = relativeParams[1];
                // Index 2 is the client width over the scaled page width, capped at 1 so that a
                // page narrower than the view does not enlarge the path. Index 3, the height
                // ratio, only scales the padding below.
                double visibleScale = Math.Min(relativeParams[2], 1f);
                double relativeScale = relativeParams[3];

                // For a page other than the current one, Y moves back one visible page length per
                // page of offset. Pages at 0 or 180 degrees use their height and pages at 90 or
                // 270 use their width, so offset 1 on a 792-unit-high page subtracts 792.
                if (Math.Abs(coordinates.PageRotation % 180) < 0.1)
                {
                    relativeY -= page.Height.Presentation * offsetToCurrentPage;
                }
                else
                {
                    relativeY -= page.Width.Presentation * offsetToCurrentPage;
                }

                // The gap the viewer puts between pages is removed as well, once per page of
                // offset.
                relativeY -= coordinates.VerticalPadding * offsetToCurrentPage * relativeScale;
                double previewWidth;
                
                // With a quarter turn, the rotated page is re-centred by half the width-height
                // difference: a 612 by 792 page shifts by (-90, 90). The visible width is then the
                // page height.
                if (Math.Abs(coordinates.PageRotation % 180) > 0.1)
                {
                    gfx.TranslateTransform(-(Math.Abs(page.Height.Point - page.Width.Point) / 2f),
                        Math.Abs(page.Width.Point - page.Height.Point) / 2f);
                    previewWidth = page.Height.Point;
                }
                else
                {
                    previewWidth = page.Width.Point;
                }

                // The path is scaled to the visible page width in points times the capped ratio,
                // and the temporary path is disposed after conversion.
                using (var path = sketchPad.GetScaledPath((float) (previewWidth * visibleScale)))
                {
                    var gfxPath = path.ToXGraphicsPath();

                    // A negative X, which occurs when the page's left edge sits right of the
                    // view's left edge, is clamped to 0; Y is not clamped.
                    gfx.TranslateTransform(relativeX < 0 ? 0 : relativeX / PointToPixelRatio, relativeY / PointToPixelRatio);

                    // Brush colour channels are read as fractions from 0 to 1 and scaled to 0-255.
                    // The stroke width gets the same scale and pixel-to-point conversion as the
                    // path.
                    gfx.DrawPath(new XPen(XColor.FromArgb((int) (sketchPad.Brush.Color.A * 255), (int) (sketchPad.Brush.Color.R * 255),
                        (int) (sketchPad.Brush.Color.G * 255), (int) (sketchPad.Brush.Color.B * 255)))
                    {
                        Width = sketchPad.Brush.StrokeWidth * visibleScale / PointToPixelRatio
                    }, gfxPath);
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of the web viewer's layout in view pixels, filled once by
    /// CalculateViewportCoordinatesAsync, with page indices stored 0-based.
    /// </summary>
    public sealed class WebViewCoordinates
    {
        public float PageViewX { get; private set; }
        public float PageViewY { get; private set; }
        public float ViewerContainerScrollTop { get; private set; }
        public float ViewerContainerScrollLeft { get; private set; }
        public float ViewerContainerClientHeight { get; private set; }
        public float ViewerContainerClientWidth { get; private set; }
        public float ViewerScale { get; private set; }
        public int CurrentPageIndex { get; private set; }
        public int[] VisiblePageIndices { get; private set; }
        public float VerticalPadding { get; private set; }
        public float PageRotation { get; private set; }

        /// <summary>
        /// Expects at least eleven comma-separated fields in this order: page x and y, scroll top
        /// and left, client height and width, scale, vertical padding, rotation, the 1-based
        /// current page, and space-separated 1-based visible pages. An empty response yields null,
        /// and so does any exception, whether from the web view call, a missing field or an
        /// unparsable number other than the scale.
        /// </summary>
        public static async Task<WebViewCoordinates> CalculateViewportCoordinatesAsync(PdfWebView pdfView)
        {
            var viewCoordinates = new WebViewCoordinates();

            try
            {
                var response = await pdfView.GetCurrentCoordinatesAsync();

                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }

                var parts = response.Split(',');

                viewCoordinates.PageViewX = float.Parse(parts[0], CultureInfo.InvariantCulture);
                viewCoordinates.PageViewY = float.Parse(parts[1], CultureInfo.InvariantCulture);
                viewCoordinates.ViewerContainerScrollTop = float.Parse(parts[2], CultureInfo.InvariantCulture);
                viewCoordinates.ViewerContainerScrollLeft = float.Parse(parts[3], CultureInfo.InvariantCulture);
                viewCoordinates.ViewerContainerClientHeight = float.Parse(parts[4], CultureInfo.InvariantCulture);
                viewCoordinates.ViewerContainerClientWidth = float.Parse(parts[5], CultureInfo.InvariantCulture);

                //Math functions on JS result in a lot of decimals.
                //We take first 5 decimals since .99999 in JS equals 1 in C#. If we ask for scale 1.99999 in JS, we get 2.0000000000000004 fi we take whole number.
                //We don't take less than 5 decimals to avoid problems on smaller zoom factors
                if (parts[6].Length > 5)
                {
                    // Keeps the first five characters, not five decimals: "2.0000000000000004"
                    // becomes "2.000" and "0.7512345" becomes "0.751".
                    parts[6] = parts[6].Substring(0, 5);
                }

                var stringValue = parts[6];

                // An unparsable scale, such as an empty field, falls back to 1 instead of failing
                // the whole parse.
                viewCoordinates.ViewerScale = float.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture,
                    out var scale)
                    ? scale
                    : 1f;

                viewCoordinates.VerticalPadding = float.Parse(parts[7], CultureInfo.InvariantCulture);
                viewCoordinates.PageRotation = float.Parse(parts[8], CultureInfo.InvariantCulture);
                // The viewer reports 1-based page numbers; subtracting 1 makes them usable as
                // PdfDocument page indexes.
                viewCoordinates.CurrentPageIndex = int.Parse(parts[9], CultureInfo.InvariantCulture) - 1;
                viewCoordinates.VisiblePageIndices = parts[10].Split(' ')
                    .Select(i => int.Parse(i, CultureInfo.InvariantCulture) - 1)
                    .ToArray();
            }
            catch (Exception)
            {
                return null;
            }

            return viewCoordinates;
        }

        /// <summary>
        /// Returns a copy of the given margins with Left and Right set from the page's visible
        /// horizontal position, and Top and Bottom carried over. Thickness is a struct, so the
        /// caller's value is not changed.
        /// </summary>
        public Thickness CalculateMargins(PdfDocument document, Thickness currentMargins)
        {
            PdfPage currentDocumentPage = document.Pages[CurrentPageIndex];
            var currentPadding = currentMargins;

            // The left margin is how far the page's left edge sits inside the view, never below 0:
            // a page at x 120 scrolled by 100 gives 20.
            currentPadding.Left = Math.Max(0, PageViewX - ViewerContainerScrollLeft);

            // A page that appears landscape after rotation spans its stored height horizontally.
            double pageW = GetPageVisibleOrientation(currentDocumentPage) == PdfSharpCore.PageOrientation.Landscape
                ? currentDocumentPage.Height.Presentation
                : currentDocumentPage.Width.Presentation;

            double toRight = PageViewX + pageW * ViewerScale + PageViewX;

            // The right margin is the room between the view's right edge and the computed right
            // bound, floored at 0.
            currentPadding.Right = Math.Max(0, ViewerContainerScrollLeft + ViewerContainerClientWidth + PageViewX - toRight);
            return currentPadding;
        }

        /// <summary>
        /// Returns four values. The first two are X and Y of the view's top-left corner in unscaled
        /// page units, the negated offset of the page from the scroll position. The last two are
        /// view width and view height, each divided by the scaled visible page size. For example,
        /// page x 10, scroll left 110 and scale 2 give X = 50.
        /// </summary>
        public double[] CalculateRelativeParameters(PdfDocument document)
        {
            PdfPage page = document.Pages[CurrentPageIndex];

            double relativeX = (PageViewX - ViewerContainerScrollLeft) / ViewerScale * -1;
            double relativeY = (PageViewY - ViewerContainerScrollTop) / ViewerScale * -1;
            double relativeScale;
            double height;

            // Quarter-turned pages swap width and height. With no turn, client width 600 over a
            // 612-wide page at scale 0.5 gives 600 / 306 ≈ 1.96.
            if (Math.Abs(PageRotation % 180) < 0.1)
            {
                relativeScale = ViewerContainerClientWidth / (page.Width.Presentation * ViewerScale);
                height = ViewerContainerClientHeight / (page.Height.Presentation * ViewerScale);
            }
            else
            {
                relativeScale = ViewerContainerClientWidth / (page.Height.Presentation * ViewerScale);
                height = ViewerContainerClientHeight / (page.Width.Presentation * ViewerScale);
            }

            return new[] {relativeX, relativeY, relativeScale, height};
        }

        /// <summary>
        /// A landscape page reads as portrait after a 90 or 270 degree turn, and a portrait page as
        /// landscape; 0 and 180 keep the stored orientation.
        /// </summary>
        private PdfSharpCore.PageOrientation GetPageVisibleOrientation(PdfPage page)
        {
            float rotation = PageRotation;

            if (page.Orientation == PdfSharpCore.PageOrientation.Landscape)
            {
                if (Math.Abs(rotation % 180) < 0.1)
                {
                    return PdfSharpCore.PageOrientation.Landscape;
                }

                return PdfSharpCore.PageOrientation.Portrait;
            }

            if (Math.Abs(rotation % 180) < 0.1)
            {
                return PdfSharpCore.PageOrientation.Portrait;
            }

            return PdfSharpCore.PageOrientation.Landscape;
        }
    }
}
