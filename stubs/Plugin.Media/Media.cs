// Stand-in for Xam.Plugin.Media (not served here). There is no device camera: what the camera sees
// is an image file that a test or the start puts in front of it (CrossMedia.CameraImages); taking a
// photo hands out the next one, and with none there the user has cancelled (null).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>Paths of the image files the camera delivers next, oldest first.</summary>
        public static ConcurrentQueue<string> CameraImages { get; } = new ConcurrentQueue<string>();
    }

    internal sealed class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(CrossMedia.CameraImages.TryDequeue(out var path) ? new MediaFile(path) : null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveMetaData { get; set; }

        public bool SaveToAlbum { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string OriginalFilename => System.IO.Path.GetFileName(Path);

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
