/*
 * Copies a picked, captured or given file into a "mediafiles" folder under the app cache and
 * exposes the copy by name and path. Each constructor that takes a source gives the copy a fresh
 * GUID prefix and can re-encode images to JPEG through a quality profile. It then waits on the
 * background copy, so FileName and Path are set once construction ends. GetStream reopens the
 * cached copy on demand, and Dispose deletes it in the background.
 */
using System;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using SkiaSharp;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace Pelbevio.InTouch.XForms.Models
{
    public class CrossMediaFile : ICrossMediaFile, IDisposable
    {
        private bool isDisposed;
        public CrossMediaFile(MediaFile mediaFile, ImageQualityProfile profile = default, long? documentCategoryId = default)
        {
            if (mediaFile != null)
            {
                // Without an original name, a GUID in "N" form is used so the copy still gets a
                // name; the constructor at 39 uses the same fallback.
                var fileName = !string.IsNullOrWhiteSpace(mediaFile.OriginalFilename) ? mediaFile.OriginalFilename : Guid.NewGuid().ToString("N");

                // Waiting here makes the constructor block until the copy is made; if mediaFile is
                // null, FileName and Path stay null.
                DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    await CacheFileAsync(fileName, mediaFile.GetStream(), profile);
                }).Wait();
            }

            DocumentCategoryId = documentCategoryId;
        }

        public CrossMediaFile(FileResult fileResult, ImageQualityProfile profile = default, long? documentCategoryId = default)
        {
            if (fileResult != null)
            {
                var fileName = !string.IsNullOrWhiteSpace(fileResult.FileName) ? fileResult.FileName : Guid.NewGuid().ToString("N");

                DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    await CacheFileAsync(fileName, await fileResult.OpenReadAsync(), profile);
                }).Wait();
            }

            DocumentCategoryId = documentCategoryId;
        }

        public CrossMediaFile(Stream stream, string extension, ImageQualityProfile profile = default, long? documentCategoryId = default)
        {
            if (stream != null)
            {
                // Streams carry no name, so the name is a GUID plus the cleaned extension; for
                // example, "png" gives "<guid>.png", and a null extension adds nothing.
                var fileName = $"{Guid.NewGuid():N}{SanitizeExtension(extension)}";

                DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    await CacheFileAsync(fileName, stream, profile);
                }).Wait();
            }

            DocumentCategoryId = documentCategoryId;
        }

        public CrossMediaFile(string filePath, long? documentCategoryId = default)
        {
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                var fileName = System.IO.Path.GetFileName(filePath);

                DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    // No profile is passed, so the bytes are copied unchanged; the file at
                    // filePath stays in place, and Dispose removes only the copy.
                    await CacheFileAsync(fileName, File.OpenRead(filePath));
                }).Wait();
            }

            DocumentCategoryId = documentCategoryId;
        }

        public CrossMediaFile(string fileName, string extension, long? documentCategoryId = default)
        {
            // No file is written here; Path only points to where a file of this name, without a
            // GUID prefix, would sit in the cache folder.
            FileName = fileName + SanitizeExtension(extension);
            Path = GetPath(FileName);
            DocumentCategoryId = documentCategoryId;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CrossMediaFile() {
            // Empty strings make Dispose skip deletion.
            FileName = string.Empty;
            Path = string.Empty;
        }

        public string FileName { get; internal set; }

        public string Path { get; internal set; }

        public long? DocumentCategoryId { get; set; }

        public virtual Stream GetStream()
        {
            // Each call opens a new read stream on the cached copy, and the caller disposes it.
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            Dispose(true);
			GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Deletion runs in the background and isDisposed is set without waiting, so the
                // file may still exist briefly after Dispose returns; delete errors are ignored.
                DeviceEx.InvokeInBackgroundAsync(() =>
                {
                    var localPath = Path;

                    if (!string.IsNullOrWhiteSpace(localPath) && File.Exists(localPath))
                    {
                        try
                        {
                            File.Delete(localPath);
                        }
                        catch {
                        }
                    }
                });
            }

            isDisposed = true;
        }

        private static string GetPath(string fileName)
        {
            // Creates the cache folder on demand; callers pass the final file name.
            var directory = System.IO.Path.Combine(FileSystem.CacheDirectory, "mediafiles");
            if (!File.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return System.IO.Path.Combine(directory, fileName);
        }

        private static string SanitizeExtension(string extension)
        {
            // Null or whitespace is returned unchanged, so appending it leaves the name as is.
            if (string.IsNullOrWhiteSpace(extension)) {
                return extension;
            }

            // Each trim runs once in this order; for example, "/.png." loses the leading "/", then
            // ".", then the trailing ".", giving ".png".
            return "." + extension
                .TrimStart('\\')
                .TrimStart('/')
                .TrimStart('.')
                .TrimEnd('\\')
                .TrimEnd('/')
                .TrimEnd('.');
        }

        private static Stream ScaleImage(Stream stream, ImageQualityProfile profile)
        {
            // The image source hands back this same stream, which the using block disposes after
            // the bitmap is read; the JPEG bytes at profile.Quality return as a new stream.
            var smartBitmap = new SmartBitmap(ImageSource.FromStream(() => { return stream;}));
            using (stream) {
                using (var bitmap = smartBitmap.GetBitmap(0, 0, profile))
                using (var image = SKImage.FromBitmap(bitmap))
                    return image.Encode(SKEncodedImageFormat.Jpeg, profile.Quality).AsStream();
            }
        }
        
        private Task CacheFileAsync(string fileName, Stream stream, ImageQualityProfile profile = null)
        {
            return DeviceEx.InvokeInBackgroundAsync(async () =>
            {
                // With a profile the data becomes JPEG, so the extension follows: "photo.png"
                // becomes "photo.jpg".
                if (profile != null) {
                    fileName = System.IO.Path.ChangeExtension(fileName, ".jpg");
                    stream = ScaleImage(stream, profile);
                }

                // The GUID prefix keeps two sources with the same name from overwriting each
                // other, giving ".../mediafiles/<guid>_photo.jpg" while FileName stays
                // "photo.jpg".
                var newFile = GetPath($"{Guid.NewGuid():N}_{fileName}");

                // The source or scaled stream is disposed after the copy, so callers must not
                // reuse it.
                using (stream) {
                    using (var newStream = File.Create(newFile)) {
                        await stream.CopyToAsync(newStream);
                    }
                }

                // The properties are set only after the copy has finished.
                FileName = fileName;
                Path = newFile;
            });
        }
    }
}
