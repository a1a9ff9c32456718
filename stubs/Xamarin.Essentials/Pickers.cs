// Stand-in for Xamarin.Essentials' media and file pickers (Android build): they start the system's GET_CONTENT intent
// and wait for the activity result of the app that handles it (an app AndroidHost.InstallApp installed); the picked
// file is the result's file: URI (the host has no content provider).
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        private readonly string fullPath;

        internal FileBase(string fullPath) => this.fullPath = fullPath;

        public string FileName => Path.GetFileName(fullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(fullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class FilePickerFileType
    {
        public static readonly FilePickerFileType Images = new FilePickerFileType("image/*");

        internal FilePickerFileType(string mimeType) => MimeType = mimeType;

        internal string MimeType { get; }
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class MediaPickerOptions
    {
    }

    public static class MediaPicker
    {
        /// <summary>The device has a camera.</summary>
        public static bool IsCaptureSupported => true;

        public static async Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            await IntermediateActivity.StartAsync(new Intent(Intent.ActionGetContent).SetType("image/*")) is Intent data ? new FileResult(data.Data.Path) : null;
    }

    public static class FilePicker
    {
        public static async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            await IntermediateActivity.StartAsync(new Intent(Intent.ActionGetContent).SetType(options?.FileTypes?.MimeType ?? "*/*").PutExtra(Intent.ExtraAllowMultiple, true)) is Intent data
                ? new[] { new FileResult(data.Data.Path) }
                : null;
    }
}
