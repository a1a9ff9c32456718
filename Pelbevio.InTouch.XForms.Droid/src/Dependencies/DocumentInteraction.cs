/*
 * Finds a file's MIME type, checks for and launches apps that can view the file, and renders a
 * JPEG thumbnail of a PDF's first page. CanOpenDocument and OpenDocument both use the ACTION_VIEW
 * intent from CreateOpenDocumentIntent. That intent exposes the file through a FileProvider
 * content URI with read permission and takes its type from GetMimeType. GetPdfThumbnailAsync runs
 * on a background task and returns null when any step fails.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Webkit;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using System.IO;
using System.Threading.Tasks;
using System;
using AndroidX.Core.Content;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <summary>
    ///     Implements utilities needed when opening documents via ACTION_VIEW.
    /// </summary>
    internal sealed class DocumentInteraction : IDocumentInteraction
    {
        #region IDocumentInteraction

        /// <summary>
        ///     Returns the mime type for the document in <paramref name="filePath" />.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The mime type or null if it cant't be found.</returns>
        public string GetMimeType(string filePath)
        {
            // A blank path gives string.Empty; null comes only from MimeTypeMap, for an unknown
            // extension or a missing Singleton.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return string.Empty;
            }

            var extension = System.IO.Path.GetExtension(filePath);
            // MimeTypeMap expects the extension without dots, so ".pdf" becomes "pdf". A path with
            // no extension gives "" and returns string.Empty below.
            while (extension.StartsWith(".", System.StringComparison.OrdinalIgnoreCase))
            {
                extension = extension.Remove(0, 1);
            }

            if (string.IsNullOrWhiteSpace(extension))
            {
                return string.Empty;
            }

            return MimeTypeMap.Singleton?.GetMimeTypeFromExtension(extension);
        }

        /// <summary>
        ///     Returns true if the document in <paramref name="filePath" /> can be opened.
        /// </summary>
        /// <remarks>
        ///     Consider a timeout while using this method. This could block the thread until something is found or not. Better to
        ///     switch to an asynchronous task if needed.
        /// </remarks>
        /// <param name="filePath">The file path.</param>
        /// <returns>True if the document can be opened.</returns>
        public bool CanOpenDocument(string filePath)
        {
            // The intent is null for a blank path, and the method then returns false.
            var intent = CreateOpenDocumentIntent(filePath);
            var packageManager = Application.Context.PackageManager;
            if (packageManager is null)
            {
                return false;
            }

            // ResolveActivity returns null when no installed activity can handle the intent.
            return intent?.ResolveActivity(packageManager) != null;
        }

        /// <summary>
        ///     Opens the document in <paramref name="filePath" />.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void OpenDocument(string filePath)
        {
            var intent = CreateOpenDocumentIntent(filePath);
            if (intent is null)
            {
                return;
            }

            // With no matches or no PackageManager, the count is 0, so neither case runs and
            // nothing is started.
            IList<ResolveInfo> apps = Application.Context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.Activities);
            switch (apps?.Count ?? 0)
            {
                // Exactly one handler, so it is started directly without a chooser.
                case 1:
                    {
                        Application.Context.StartActivity(intent);
                        break;
                    }
                case > 1:
                    {
                        // in case there are multiple apps which could handle the intent
                        Intent chooserIntent = Intent.CreateChooser(intent, Strings.StationDetail_SelectApplication);
                        // Copies NewTask and GrantReadUriPermission onto the chooser. NewTask is
                        // needed because the activity is started from the application context
                        // rather than from an activity.
                        chooserIntent?.AddFlags(intent.Flags);
                        chooserIntent?.AddFlags(ActivityFlags.NewTask);
                        Application.Context.StartActivity(chooserIntent);

                        break;
                    }
            }
        }

        /// <summary>
        /// maxWidth caps the thumbnail width in pixels; narrower pages keep their own width.
        /// </summary>
        public Task<Stream> GetPdfThumbnailAsync(string filePath, int maxWidth = 300)
        {
            return DeviceEx.InvokeInBackgroundAsync<Stream>(() =>
            {
                ParcelFileDescriptor fileDescriptor = null;
                PdfRenderer pdfRenderer = null;
                PdfRenderer.Page page = null;
                Android.Graphics.Bitmap bitmap = null;

                try
                {
                    // A missing or unreadable file throws here, and the catch below turns that
                    // into null.
                    fileDescriptor = ParcelFileDescriptor.Open(new Java.IO.File(filePath), ParcelFileMode.ReadOnly);
                    if (fileDescriptor is null)
                    {
                        return null;
                    }

                    pdfRenderer = new PdfRenderer(fileDescriptor);
                    page = pdfRenderer.OpenPage(0);
                    if (page is null)
                    {
                        return null;
                    }

                    // Height is scaled to keep the aspect ratio: a 612x792 page with maxWidth 300
                    // gives width 300 and height (300/612)*792, about 388.2, truncated to 388.
                    var width = Math.Min(page.Width, maxWidth);
                    var height = (int)(((float)width / page.Width) * page.Height);
                    var config = Android.Graphics.Bitmap.Config.Argb8888;
                    if (config is null)
                    {
                        return null;
                    }

                    bitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, config);
                    if (bitmap is null)
                    {
                        return null;
                    }

                    using (var canvas = new Android.Graphics.Canvas(bitmap))
                    {
                        // Fills the bitmap white so areas the page leaves transparent come out
                        // white in the JPEG, which has no alpha channel.
                        canvas.DrawColor(Android.Graphics.Color.White);
                        canvas.DrawBitmap(bitmap, 0, 0, null);
                    }

                    page.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
                    var stream = new MemoryStream();
                    // The JPEG is written at quality 92 of 100. The stream is rewound so the
                    // caller reads from the start, and the caller owns and disposes it.
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 92, stream);
                    stream.Seek(0, SeekOrigin.Begin);

                    return stream;
                }
                catch
                {
                    // Any exception, including a file that is not a valid PDF, yields null instead
                    // of propagating.
                    return null;
                }
                finally
                {
                    // Native resources are released on every path. The returned MemoryStream holds
                    // its own JPEG bytes, so it stays usable afterwards.
                    fileDescriptor?.Dispose();
                    pdfRenderer?.Dispose();
                    page?.Dispose();
                    bitmap?.Dispose();
                }
            });
        }

        #endregion

        #region Private methods

        private Intent CreateOpenDocumentIntent(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }

            var mimeType = GetMimeType(filePath);
            var file = new Java.IO.File(filePath);
            // The authority must match a FileProvider declared in the app manifest, and the file
            // must lie under one of its configured paths; otherwise GetUriForFile throws.
            Android.Net.Uri fileUri = FileProvider.GetUriForFile(Application.Context, "com.pelbevio.intouch.xforms.fileprovider", file);

            // GrantReadUriPermission lets the receiving app read the content URI, and
            // CategoryDefault is required for an implicit intent to resolve to an activity.
            return new Intent(Intent.ActionView)
                .SetDataAndType(fileUri, mimeType)
                .AddFlags(ActivityFlags.NewTask)
                .AddFlags(ActivityFlags.GrantReadUriPermission)
                .AddCategory(Intent.CategoryDefault);
        }
        #endregion
    }
}
