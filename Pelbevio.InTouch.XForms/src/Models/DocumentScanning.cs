/*
 * Gathers scanned pages into one document and exports them as a single PDF. The constructor wraps
 * each input file in a DocumentPage sharing one page source and takes the category from the first
 * file. Pages can then be added or removed, corners detected page by page, and GetFileAsync
 * renders each page through DrawPage into a new PDF file. Dispose releases the pages.
 */
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Models
{
    internal sealed class DocumentScanning : IDocumentScanning
    {
        /// <summary>
        /// Longest side of every exported PDF page after CalculatePageSize; also passed to
        /// GetBitmap when each page is loaded.
        /// </summary>
        private const int MaxSize = 3333;

        private bool isDisposed;

        public DocumentScanning(IList<ICrossMediaFile> files, DocumentPageSource documentPageSource)
        {
            // Null when files is empty; only the first file's category is used.
            DocumentCategoryId = files.FirstOrDefault()?.DocumentCategoryId;
            foreach (var file in files)
            {
                AddPage(file, documentPageSource);
            }
        }

        public long? DocumentCategoryId { get; set; }

        [ReadOnly(true)]
        public IList<IDocumentPage> Pages => InternalPages;

        public IDocumentPage AddPage(ICrossMediaFile file, DocumentPageSource documentPageSource) => AddPage(new DocumentPage(file, documentPageSource));

        public IDocumentPage AddPage(IDocumentPage page)
        {
            InternalPages.Add(page);
            return page;
        }

        public void RemovePage(IDocumentPage page)
        {
            InternalPages.Remove(page);
        }

        public void RemovePageAt(int index)
        {
            InternalPages.RemoveAt(index);
        }

        public Task<ICrossMediaFile> GetFileAsync()
        {
            return DeviceEx.InvokeInBackgroundAsync(() =>
            {
                var metadata = new SKDocumentPdfMetadata
                {
                    Author = "inTOUCH",
                    Creation = DateTime.Now,
                    Creator = "inTOUCH",
                    Keywords = "inTOUCH",
                    Modified = DateTime.Now,
                    Producer = "inTOUCH",
                    Subject = "inTOUCH",
                    Title = "inTOUCH",
                    EncodingQuality = 92,
                    PdfA = false,
                };
                // The name is a fresh GUID written as 32 hex digits without hyphens, and the PDF
                // is written straight to that file's path.
                var file = new CrossMediaFile(Guid.NewGuid().ToString("N"), ".pdf", DocumentCategoryId);
                using (var document = SKDocument.CreatePdf(file.Path, metadata))
                {
                    foreach (var page in InternalPages)
                    {
                        // Each page is loaded, drawn and released before the next one, and sized
                        // from its own corner rectangle.
                        using var bitmap = page.Bitmap.GetBitmap(MaxSize, 0, SmartBitmap.HighOpaqueQuality);
                        var pageSize = CalculatePageSize(page, new SKSize(bitmap.Width, bitmap.Height));
                        using (var canvas = document.BeginPage((int)pageSize.Width, (int)pageSize.Height))
                        {
                            canvas.Clear();
                            // Passing false selects DrawPage's offscreen path, which paints a
                            // white background and draws at the origin, matching this rect at 0,0.
                            page.DrawPage(canvas, new SKRect(0, 0, (int)pageSize.Width, (int)pageSize.Height), bitmap, false, SKFilterQuality.High);
                            canvas.Flush();
                            document.EndPage();
                        }
                    }

                    // Close finishes the PDF before the document is disposed and the file is
                    // handed back.
                    document.Close();
                }

                // The cast makes the lambda return ICrossMediaFile so the call yields
                // Task<ICrossMediaFile>.
                return (ICrossMediaFile)file;
            });
        }

        public async Task DetectDocumentsAsync()
        {
            foreach (var documentPage in InternalPages)
            {
                // Awaited one at a time, so detections never overlap here and a failure stops the
                // pages after it.
                await documentPage.DetectDocumentAsync();
            }
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            InternalPages.DisposeSafely();

            InternalPages = null;

            isDisposed = true;
            GC.SuppressFinalize(this);
        }

        private static SKSize CalculatePageSize(IDocumentPage page, SKSize aspect)
        {
            var markers = page.CalculateTransformationRect(aspect);
            var max = Math.Max(markers.Width, markers.Height);
            // Scales so the longer side equals MaxSize: a 1000 by 500 rectangle gives scale 3.333
            // and a 3333 by 1666.5 page, truncated to 3333 by 1666 when the page begins.
            var scale = MaxSize / max;
            return new SKSize(markers.Width * scale, markers.Height * scale);
        }

        private IList<Contracts.Interfaces.IDocumentPage> InternalPages { get; set; } = new List<Contracts.Interfaces.IDocumentPage>();
    }
}
