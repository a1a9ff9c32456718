/*
 * Asynchronous file registry for tour and station attachments. Files are added from a path, a byte
 * array or a stream, looked up by Guid or by type and path, then updated, written or removed.
 * AddPendingFile and the pending argument of AddNewFileAsync deal with pending files, and
 * FileAdded passes each added file to handlers.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IFileStorage
    {
        event EventHandler<IFile> FileAdded;
        IFile GetStoragePath(string fileName, IStation station, FileType fileType);

        IFile AddPendingFile(string designation, long carloTourNr, long transportOrder, long carloStationId, long? positionId, Guid? referenceGuid, FileType type);

        IFile GetFile(Guid fileGuid);

        bool IsFileAdded(FileType fileType, string path);

        /// <summary>
        /// The three overloads differ in the content source: a path, a byte buffer with a file
        /// name, or a stream with a station type. referenceGuid and positionId may be left out.
        /// </summary>
        Task<IFile> AddNewFileAsync(long tonr, long tanr, long stationId, FileType fileType, bool pending, string path, Guid? referenceGuid = null, long? positionId = null);

        Task<IFile> AddNewFileAsync(long tonr, long transportOrder, string fileName, long stationId, FileType fileType, bool pending, byte[] buffer, Guid? referenceGuid = null, long? positionId = null);

        Task<IFile> AddNewFileAsync(long tonr, long transportOrder, string stationType, long stationId, FileType fileType, bool pending, Stream buffer, Guid? referenceGuid = null, long? positionId = null);

        Task RemoveFileAsync(IFile file, bool mark = false);

        Task UpdateFileAsync(IFile file);

        Task WriteAsync(IFile signatureFile, byte[] buffer);
    }
}
