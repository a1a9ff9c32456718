using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Makes a new picture known to the device's media store (gallery).
    /// </summary>
    public interface IMediaScanner
    {
        event EventHandler<ScanCompletedEventArgs> ScanCompleted;

        void ScanFile(string path);
    }

    public sealed class ScanCompletedEventArgs : EventArgs
    {
        public ScanCompletedEventArgs(string path, string uri)
        {
            this.Path = path;
            this.Uri = uri;
        }

        public string Path { get; }

        public string Uri { get; }
    }
}
