/*
 * Holds one scanned page: its image file, four document corners stored relative to an image size,
 * a rotation in quarter turns and a colour filter, and draws the page cut out and straightened by
 * those corners. DetectDocumentAsync fills RelativeCorners from an edge, Hough and blob detection
 * pass. GetCorners and GetTouchPoints turn them into touch points inside a view rectangle, and
 * UpdateRelativeCorners writes moved points back. SetRotatation relabels the corners, and DrawPage
 * maps the corner quadrilateral onto a rectangle fitted into the target rect. SaveState and
 * RestoreState snapshot and reapply the filter settings and rotation.
 */
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Pelbevio.InTouch.XForms.Utils.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Models
{
    internal sealed class DocumentPage : IDocumentPage
    {
        /// <summary>
        /// Snapshot taken by SaveState; it stays null until then, so RestoreState must follow a
        /// SaveState call.
        /// </summary>
        private IPageFilter storedPageFilter;
        private float storedDegrees;
        private bool isDisposed;

        public IPageFilter PageFilter { get; private set; } = new PageFilter();

        public DocumentPage(ICrossMediaFile file, DocumentPageSource documentPageSource)
        {
            Update(file);
            DocumentPageSource = documentPageSource;
        }

        public SmartBitmap Bitmap { get; private set; }

        public ICrossMediaFile File { get; private set; }

        public DocumentPageSource DocumentPageSource { get; }

        /// <summary>
        /// Always one of 0, 90, 180 or 270: it starts at 0 and is only written by SetRotatation,
        /// which wraps it modulo four quarter turns.
        /// </summary>
        public int Degrees { get; private set; }

        /// <summary>
        /// Corner positions independent of a particular size: DetectDocumentAsync and
        /// UpdateRelativeCorners produce them with ToRelative, and readers that need coordinates
        /// convert back with ToAbsolute for their own size.
        /// </summary>
        [ReadOnly(true)]
        public (SKPoint TopLeft, SKPoint TopRight, SKPoint BottomRight, SKPoint BottomLeft) RelativeCorners { get; private set; }

        /// <summary>
        /// The four Big touch points in the order top-left, top-right, bottom-right, bottom-left;
        /// UpdateRelativeCorners and GetTouchPoints index them by that order.
        /// </summary>
        private IList<TouchPoint> Corners { get; set; }

        /// <summary>
        /// The corners plus four Small points, one per neighbouring corner pair, and one Micro
        /// point; built once and then reused.
        /// </summary>
        private IList<TouchPoint> TouchPoints { get; set; }

        /// <summary>
        /// Fills everything inside rect that lies outside crop with paint; rect is truncated to
        /// whole pixels to form the region.
        /// </summary>
        public static void DrawCrop(SKCanvas canvas, SKRect rect, SKPath crop, SKPaint paint)
        {
            using var region = new SKRegion(new SKRectI((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom));
            region.Op(crop, SKRegionOperation.Difference);
            canvas.DrawRegion(region, paint);
        }

        public void Update(ICrossMediaFile file)
        {
            // In the constructor File is still null at this point. Corners and filter are left
            // unchanged, so a replaced image keeps the previous crop and colour settings.
            File.DisposeSafely();
            File = file;
            Bitmap = new SmartBitmap(ImageSource.FromFile(File.Path));
        }

        public void DrawPage(SKCanvas canvas, SKRect rect, SKBitmap bitmap, bool transformed = true, SKFilterQuality quality = SKFilterQuality.Medium)
        {
            if (bitmap == null)
            {
                return;
            }

            DrawPageInternal(canvas, rect, bitmap, transformed, quality);
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            File.DisposeSafely();

            // References are cleared after the file is released, so later reads of File, Bitmap or
            // PageFilter see null.
            File = null;
            Bitmap = null;
            PageFilter = null;

            isDisposed = true;
            GC.SuppressFinalize(this);
        }

        public Task DetectDocumentAsync()
        {
            return DeviceEx.InvokeInBackgroundAsync(() =>
            {
                SKSize size;
                SKBitmap bitmap;
                Blob blob;
                // Detection works on a Gray8 copy; the colour bitmap is released right after
                // copying, and size is taken from the copy so ToRelative matches the pixels the
                // filter chain saw.
                using (var original = Bitmap.GetBitmap(400, 0, SmartBitmap.DefaultOpaqueQuality))
                {
                    bitmap = original.Copy(SKColorType.Gray8);
                }

                using (bitmap)
                using (var filter = new Filter<Blob>())
                {
                    // The chain is given Canny, HoughTransform and BlobDetector stages, and the
                    // resulting Blob is read after Process.
                    filter.Add(new Canny());
                    filter.Add(new HoughTransform());
                    filter.Add(new BlobDetector());
                    size = new SKSize(bitmap.Width, bitmap.Height);
                    filter.Process(bitmap);

                    blob = filter.GetResult();
                }

                // Expects the blob to carry at least four points and takes the first four as
                // top-left, top-right, bottom-right and bottom-left.
                RelativeCorners = (blob.Points[0].ToRelative(size), blob.Points[1].ToRelative(size), blob.Points[2].ToRelative(size), blob.Points[3].ToRelative(size));
            });
        }

        public IEnumerable<TouchPoint> GetCorners(SKRect rect)
        {
            // Relative corners are scaled to rect's size and then moved by rect's top-left, giving
            // positions in the same coordinates as rect.
            var leftTop = new SKPoint(rect.Left, rect.Top);
            var TopLeft = RelativeCorners.TopLeft.ToAbsolute(rect.Size);
            TopLeft.Offset(leftTop);

            var TopRight = RelativeCorners.TopRight.ToAbsolute(rect.Size);
            TopRight.Offset(leftTop);

            var BottomRight = RelativeCorners.BottomRight.ToAbsolute(rect.Size);
            BottomRight.Offset(leftTop);

            var BottomLeft = RelativeCorners.BottomLeft.ToAbsolute(rect.Size);
            BottomLeft.Offset(leftTop);

            // On first use the four points are created; later calls move the same instances, so
            // the Small and Micro points built from them in GetTouchPoints keep referring to
            // current corners.
            if (Corners?.Any() != true)
            {
                Corners = new List<TouchPoint>()
                {
                    new (TouchPointConfiguration.Big, TopLeft),
                    new (TouchPointConfiguration.Big, TopRight),
                    new (TouchPointConfiguration.Big, BottomRight),
                    new (TouchPointConfiguration.Big, BottomLeft),
                };
            }
            else
            {
                Corners[0].Center = TopLeft;
                Corners[1].Center = TopRight;
                Corners[2].Center = BottomRight;
                Corners[3].Center = BottomLeft;
            }

            return Corners;
        }

        public IEnumerable<TouchPoint> GetTouchPoints(SKRect rect)
        {
            // Corners are created on demand from rect; when they already exist, rect is not used
            // at all.
            if (Corners?.Any() != true)
            {
                GetCorners(rect);
            }

            if (Corners == null)
            {
                return Enumerable.Empty<TouchPoint>();
            }

            // Built once: the four corners, then four Small points each made from a neighbouring
            // pair going round the quadrilateral, then one Micro point given the list itself.
            if (TouchPoints?.Any() != true)
            {
                TouchPoints = new List<TouchPoint>(Corners);
                TouchPoints.Add(new TouchPoint(TouchPointConfiguration.Small, new[] { Corners[0], Corners[1] }));
                TouchPoints.Add(new TouchPoint(TouchPointConfiguration.Small, new[] { Corners[1], Corners[2] }));
                TouchPoints.Add(new TouchPoint(TouchPointConfiguration.Small, new[] { Corners[2], Corners[3] }));
                TouchPoints.Add(new TouchPoint(TouchPointConfiguration.Small, new[] { Corners[3], Corners[0] }));
                TouchPoints.Add(new TouchPoint(TouchPointConfiguration.Micro, TouchPoints));
            }
            else
            {
                // Later calls keep the list and only call RefreshPois with the origin on each
                // entry.
                foreach (var touchPoint in TouchPoints)
                {
                    touchPoint.RefreshPois(new SKPoint(0, 0));
                }
            }

            return TouchPoints;
        }

        public void SaveState()
        {
            // Clone keeps the snapshot apart from later edits to PageFilter; the corners are not
            // saved.
            storedPageFilter = PageFilter.Clone();
            storedDegrees = Degrees;
        }

        public void RestoreState()
        {
            // Settings are copied into the current filter instance, and SetRotatation turns by the
            // difference to the stored angle, e.g. stored 90 and current 180 give delta -1,
            // normalised to 3 turns, and Degrees becomes 90 again.
            PageFilter.UpdateSettings(storedPageFilter.CurrentSettings);
            SetRotatation(storedDegrees);
        }

        public void UpdateRelativeCorners(SKRect rect)
        {
            // Inverse of GetCorners: each corner centre is moved back by rect's top-left and made
            // relative to rect's size.
            var relative = new SKPoint(-rect.Left, -rect.Top);
            var topLeft = Corners[0].Center;
            topLeft.Offset(relative);
            var topRight = Corners[1].Center;
            topRight.Offset(relative);
            var bottomRight = Corners[2].Center;
            bottomRight.Offset(relative);
            var bottomLeft = Corners[3].Center;
            bottomLeft.Offset(relative);
            RelativeCorners = (topLeft.ToRelative(rect.Size), topRight.ToRelative(rect.Size), bottomRight.ToRelative(rect.Size), bottomLeft.ToRelative(rect.Size));
        }

        public void SetRotatation(float degrees)
        {
            // delta counts whole quarter turns, truncated toward zero, and the next line maps it
            // into 0 to 3 even when negative; e.g. going from 90 to 0 gives -1, then (-1 % 4 + 4)
            // % 4 = 3.
            var delta = (int)((degrees - Degrees) / 90);
            var rotatation = (delta % 4 + 4) % 4;
            (SKPoint TopLeft, SKPoint TopRight, SKPoint BottomRight, SKPoint BottomLeft) relativeCorners;
            // The corners keep their positions in the image and only the label of each moves, one
            // step per quarter turn, so DrawPageInternal warps the same area into a turned page;
            // in case 1 the old bottom-left becomes the new top-left.
            switch (rotatation)
            {
                case 1:
                    relativeCorners = (RelativeCorners.BottomLeft, RelativeCorners.TopLeft, RelativeCorners.TopRight, RelativeCorners.BottomRight);
                    break;
                case 2:
                    relativeCorners = (RelativeCorners.BottomRight, RelativeCorners.BottomLeft, RelativeCorners.TopLeft, RelativeCorners.TopRight);
                    break;
                case 3:
                    relativeCorners = (RelativeCorners.TopRight, RelativeCorners.BottomRight, RelativeCorners.BottomLeft, RelativeCorners.TopLeft);
                    break;
                default:
                    relativeCorners = RelativeCorners;
                    break;
            }

            // Adds the turns to the current quarter count and wraps it, e.g. 90 plus 3 turns gives
            // (1 + 3) % 4 * 90 = 0.
            Degrees = ((Degrees / 90) + rotatation) % 4 * 90;

            RelativeCorners = relativeCorners;
            // Corners.ShiftRight receives the same step count as the relabelling; Corners must be
            // non-null here, so GetCorners has to have run first.
            Corners.ShiftRight(rotatation);
        }

        /// <summary>
        /// The rectangle CalculateRectangle derives from the corners made absolute for size;
        /// DocumentScanning uses it to size PDF pages.
        /// </summary>
        public SKRect CalculateTransformationRect(SKSize size)
        {
            return GetAbsoluteCorners(size).CalculateRectangle();
        }

        private void DrawPageInternal(SKCanvas canvas, SKRect rect, SKBitmap bitmap, bool transformed, SKFilterQuality quality)
        {
            if (bitmap == null)
            {
                return;
            }

            using var paint = new SKPaint();

            // PageFilter is null after Dispose, in which case no colour filter is set on the
            // paint.
            paint.ColorFilter = PageFilter?.ColorFilter;
            paint.FilterQuality = quality;
            var size = new SKSize(bitmap.Width, bitmap.Height);

            var (box, matrix) = CalculateTransformation(size);

            var targetRect = rect.AspectFit(box.ToSkSizeI());

            var scale = targetRect.Width / box.Width;

            // Applied in this order: shift so box starts at the origin, apply the corner matrix,
            // scale uniformly by the width ratio (box width 400 and target width 200 give 0.5),
            // then move to targetRect's corner.
            var transformation = SKMatrix.Identity;
            transformation = transformation.PostConcat(SKMatrix.CreateTranslation(-box.Left, -box.Top));
            transformation = transformation.PostConcat(matrix);
            transformation = transformation.PostConcat(SKMatrix.CreateScale(scale, scale));
            transformation = transformation.PostConcat(SKMatrix.CreateTranslation(targetRect.Left, targetRect.Top));

            // SetMatrix replaces the canvas transform, so Save and Restore put the caller's
            // transform back; then whatever lies in rect outside targetRect is covered with the
            // Color.Background resource, or white if absent.
            if (transformed)
            {
                canvas.Save();
                canvas.SetMatrix(transformation);
                canvas.DrawBitmap(bitmap, 0, 0, paint);
                canvas.Restore();

                using var cropPaint = new SKPaint();

                var background = DictionaryUtility.ResolveValueFromDictionary(Application.Current?.Resources, "Color.Background", Color.White);
                cropPaint.Color = background.ToSKColor();
                DrawCrop(canvas, rect, targetRect.ToSkPath(), cropPaint);
            }
            else
            {
                // Offscreen path: renders onto a white bitmap of rect's size and draws it at the
                // canvas origin, so rect's offset is ignored; DocumentScanning calls it with a
                // rect starting at 0,0.
                using (var surface = new SKBitmap((int)rect.Width, (int)rect.Height, true))
                using (var surfaceCanvas = new SKCanvas(surface))
                {
                    surfaceCanvas.Clear(SKColors.White);
                    surfaceCanvas.SetMatrix(transformation);
                    surfaceCanvas.DrawBitmap(bitmap, 0, 0, paint);

                    canvas.DrawBitmap(surface, 0, 0);
                }
            }
        }

        /// <summary>
        /// Corners are taken in bitmap pixels, moved into box-local coordinates, and passed with
        /// box to CreateTransformationMatrix; the inverse of that matrix is what DrawPageInternal
        /// applies.
        /// </summary>
        private (SKRect box, SKMatrix positive) CalculateTransformation(SKSize size)
        {
            var box = CalculateTransformationRect(size);

            var points = GetAbsoluteCorners(size);
            var (topLeft, topRight, bottomRight, bottomLeft) = points;

            topLeft = new SKPoint(topLeft.X - box.Left, topLeft.Y - box.Top);
            topRight = new SKPoint(topRight.X - box.Left, topRight.Y - box.Top);
            bottomRight = new SKPoint(bottomRight.X - box.Left, bottomRight.Y - box.Top);
            bottomLeft = new SKPoint(bottomLeft.X - box.Left, bottomLeft.Y - box.Top);

            var matrix = Utils.Extensions.Extensions.CreateTransformationMatrix(box, topLeft, topRight, bottomRight, bottomLeft);

            matrix.TryInvert(out var positive);
            return (box, positive);
        }

        private (SKPoint TopLeft, SKPoint TopRight, SKPoint BottomRight, SKPoint BottomLeft) GetAbsoluteCorners(SKSize size)
        {
            var topLeft = RelativeCorners.TopLeft.ToAbsolute(size);
            var topRight = RelativeCorners.TopRight.ToAbsolute(size);
            var bottomRight = RelativeCorners.BottomRight.ToAbsolute(size);
            var bottomLeft = RelativeCorners.BottomLeft.ToAbsolute(size);
            return (topLeft, topRight, bottomRight, bottomLeft);
        }
    }
}
