using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// Implements <see cref="IFile"/> and ces<see cref="ICreationTimestamp"/> interfaces and provides methods to store and
    /// retrieve files and file metadata from local storage.
    /// </summary>
    public interface IFileEx : IFile, ICreationTimestamp
    {
        /// <summary>
        /// Checksum checking is on by default; CheckChecksum verifies the stored data.
        /// </summary>
        Task WriteAsync(byte[] data, int start, int count, bool checksum = true);

        Task<byte[]> ReadAsync(int start, int count);

        Task CopyAsync(string path);

        Task DeleteAsync();

        Task CloneAsync(IFile file);

        Task UpdateAsync();

        bool Exists();

        bool CheckChecksum();
    }
}
