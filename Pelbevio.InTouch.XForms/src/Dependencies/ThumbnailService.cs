/*
 * Produces preview images for local files and keeps PDF thumbnails in a disk cache under the
 * device thumbnail folder. Images are shown straight from their own file, audio gets a fixed
 * tinted icon, and PDFs get a rendered thumbnail that is written once to a file named after a hash
 * of the source path. Paths that yielded no thumbnail are remembered per instance so later
 * requests return null without retrying. Writes to the cache are serialized by a semaphore shared
 * by all instances, and the cleanup methods remove one cached thumbnail or every cached file
 * created more than seven days ago.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

using Xamarin.Forms;

using static Pelbevio.InTouch.XForms.Utils.Extensions.ImageResourceExtension;

namespace Pelbevio.InTouch.XForms.Dependencies
{
    /// <summary>
    /// Platform independent implementation of the <see cref="IThumbnailService"/> interface.
    /// </summary>
    internal sealed class ThumbnailService : IThumbnailService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ThumbnailService));

        /// <summary>
        /// Static so that all instances share one gate; it admits one cache write at a time.
        /// </summary>
        private static readonly SemaphoreSlim cacheLocker = new SemaphoreSlim(1);

        private readonly IDeviceFolders deviceFolders;

        private readonly IDocumentInteraction documentInteraction;

        /// <summary>
        /// Thumbnail paths for which no thumbnail could be produced; entries are only added, so a
        /// path stays skipped for this instance's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> invalids = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailService"/> class.
        /// </summary>
        /// <param name="deviceFolders">The device fodlers.</param>
        /// <param name="documentInteraction">The document interaction.</param>
        public ThumbnailService(IDeviceFolders deviceFolders, IDocumentInteraction documentInteraction)
        {
            this.deviceFolders = deviceFolders;
            this.documentInteraction = documentInteraction;
        }

        /// <inheritdoc/>
        public Task<ImageSource> GetThumbnailAsync(IFile file)
        {
            return DeviceEx.InvokeInBackgroundAsync(async () =>
            {
                // A null file, a blank name or a file missing on disk yields no thumbnail instead
                // of an error.
                if (string.IsNullOrWhiteSpace(file?.FileName) || !File.Exists(file.FileName))
                {
                    return null;
                }

                string mimeType = this.documentInteraction.GetMimeType(file.FileName);

                // Display images directly
                if (mimeType?.StartsWith("image/") == true)
                {
                    return GetResource(file.FileName, default(Xamarin.Forms.Color), null, ImageResourceType.File);
                }

                // Display audio without preview
                if (mimeType?.StartsWith("audio/") == true)
                {
                    const string AudioAssetName = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-audio-document.svg";
                    return GetResource(AudioAssetName, Xamarin.Forms.Color.FromHex("757575"), null, ImageResourceType.SvgResource);
                }

                // The cache path depends only on the source path, so the cache check below runs
                // before any rendering.
                var thumbFile = this.GetThumbnailFilePath(file);
                if (this.invalids.ContainsKey(thumbFile))
                {
                    return null;
                }

                if (File.Exists(thumbFile))
                {
                    return GetResource(thumbFile, default(Xamarin.Forms.Color), null, ImageResourceType.File);
                }

                Stream thumbStream = null;

                // Get document thumb nail from service
                if (mimeType?.StartsWith("application/pdf") == true)
                {
                    // Only PDFs are rendered; any other MIME type leaves the stream null and falls
                    // through to the invalid marking below.
                    thumbStream = await this.documentInteraction.GetPdfThumbnailAsync(file.FileName, 300);
                }

                // Cache thumb nail
                if (thumbStream != null)
                {
                    // The using disposes the rendered stream once it has been copied to the cache,
                    // or after a failed copy.
                    using (thumbStream)
                    {
                        return await CacheThumbAsync(thumbStream, thumbFile);
                    }
                }
                else
                {
                    // A later call for the same file then returns null at the lookup above without
                    // asking for a render again.
                    this.invalids.TryAdd(thumbFile, true);
                }

                return null;
            });
        }

        /// <inheritdoc/>
        public Task CleanAsync(IFile file)
        {
            return DeviceEx.InvokeInBackgroundAsync(async () =>
            {
                string thumbFile = this.GetThumbnailFilePath(file);
                if (File.Exists(thumbFile))
                {
                    await DeleteFileAsync(new FileInfo(thumbFile));
                }
            });
        }

        /// <inheritdoc/>
        public async Task CleanAsync()
        {
            try
            {
                await DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    // Abort in case the folder has not been created yet
                    if (!Directory.Exists(this.deviceFolders.ThumbsDir))
                    {
                        return;
                    }

                    // Age is judged by creation time, so a file created eight days ago is deleted
                    // however recently it was read.
                    var files = Directory.EnumerateFiles(this.deviceFolders.ThumbsDir, "*.*")
                                .Select(file => new FileInfo(file))
                                .Where(f => f.CreationTime < DateTime.Now.AddDays(-7));

                    foreach (FileInfo file in files)
                    {
                        await DeleteFileAsync(file);
                    }
                });
            }
            catch (Exception ex)
            {
                log.Error("Thumbnails couldn't be cleaned", ex);
            }
        }

        private static Task DeleteFileAsync(FileInfo fileInfo)
        {
            // Errors are logged and swallowed, so one failed deletion does not stop the cleanup
            // loop that awaits it.
            return DeviceEx.InvokeInBackgroundAsync(() =>
            {
                try
                {
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    log.Error("File couldn't be deleted", ex);
                }
            });
        }

        /// <summary>
        /// Returns null when writing fails; unlike a missing render, that path is not added to the
        /// invalid set, so a later call can try again.
        /// </summary>
        private static async Task<ImageSource> CacheThumbAsync(Stream thumbStream, string thumbFile)
        {
            try
            {
                await cacheLocker.WaitAsync();

                return await DeviceEx.InvokeInBackgroundAsync(() =>
                {
                    // Checked again inside the lock: two callers may both have missed the cache
                    // before waiting here, and only the first one writes the file.
                    if (!File.Exists(thumbFile))
                    {
                        using FileStream handle = File.OpenWrite(thumbFile);
                        thumbStream.CopyTo(handle);
                    }

                    // Returned even when this call did not write the file, since the file already
                    // exists.
                    return GetResource(thumbFile, default(Xamarin.Forms.Color), null, ImageResourceType.File);
                });
            }
            catch (Exception ex)
            {
                log.Error("Thumbnail couldn't be cached", ex);
                return null;
            }
            finally
            {
                cacheLocker.Release();
            }
        }

        private string GetThumbnailFilePath(IFile file)
        {
            string hash;
            using (var sha256 = SHA256.Create())
            {
                // SHA-256 of the UTF-8 path gives a fixed-length name without path separators; the
                // same path always maps to the same thumbnail, even if the file's content changes.
                hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(file.FileName)).ToHex() + ".jpg";
            }

            return Path.Combine(this.deviceFolders.ThumbsDir, hash);
        }
    }
}
