using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// This interface allows access over the file length object needed for storeage of binary files.
    /// Additionaly it makes the file syncable and provides syncronisation methods.
    /// </summary>
    /// <seealso cref="IFile" />
    /// <seealso cref="ICreationTimestamp" />
    /// <seealso cref="ISyncable" />
    /// <seealso cref="IXmlTimestamp" />
    public interface IFileEx : IFile, ICreationTimestamp, ISyncable, IXmlTimestamp
    {
        /// <summary>
        /// Gets or sets the parent unique identifier.
        /// </summary>
        /// <value>The parent unique identifier.</value>
        Guid? ParentGuid { get; set; }

        /// <summary>
        /// Gets the usages where actual file is used.
        /// </summary>
        /// <value>The usages.</value>
        HashSet<object> Usages { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is auto sync enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is auto sync enabled; otherwise, <c>false</c>.</value>
        bool IsAutoSyncEnabled { get; }

        /// <summary>
        /// Writes data to the file.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        /// <param name="checksum">if set to <c>true</c> [checksum].</param>
        Task WriteAsync(byte[] data, int start, int count, bool checksum = true);

        /// <summary>
        /// Writes the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task WriteAsync(Stream stream);

        /// <summary>
        /// Reads the specified start.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        /// <returns>
        /// Task to await the action.
        /// </returns>
        Task<byte[]> ReadAsync(int start, int count);

        /// <summary>
        /// Copies the file to another location.
        /// </summary>
        /// <param name="path">The path.</param>
        Task CopyAsync(string path);

        /// <summary>
        /// Removes file.
        /// </summary>
        /// <returns>
        /// Task to await the action.
        /// </returns>
        Task DeleteAsync();

        /// <summary>
        /// Clones the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="copy">if set to <c>true</c> [copy].</param>
        /// <returns>
        /// Task to await the copying.
        /// </returns>
        Task CloneAsync(IFile file, bool copy = true);

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified file exists; otherwise, <c>false</c>.
        /// </returns>
        bool Exists();

        /// <summary>
        /// Checks the checksum.
        /// </summary>
        /// <returns><value>true</value> if checksum is valid; <value>false</value> otherwise.</returns>
        bool CheckChecksum();
    }
}
