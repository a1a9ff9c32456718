using System.IO;
using System.IO.Compression;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// The gzip stream the app writes and reads its compressed files and uploads with.
    /// </summary>
    public class CustomGZipStream : GZipStream
    {
        public CustomGZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode)
        {
        }

        public CustomGZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
            : base(stream, mode, leaveOpen)
        {
        }
    }
}
