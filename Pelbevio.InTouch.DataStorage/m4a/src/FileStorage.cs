using System;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.DataAccess.Objects;
using Pelbevio.InTouch.DataStorage.Objects;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// Keeps the file records of tour stations in the database set and their content through
    /// IFileEx. It raises FileAdded after each file is added.
    /// </summary>
    public class FileStorage : IFileStorage
    {
        /// <summary>
        ///     The log.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(FileStorage));

        /// <summary>
        ///     The database.
        /// </summary>
        private readonly Database database;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileStorage" /> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public FileStorage(Database database)
        {
            this.database = database;
        }

        /// <summary>
        ///     Occurs when [file added].
        /// </summary>
        public event EventHandler<IFile> FileAdded;

        /// <summary>
        /// The get storage path.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="station">
        /// The station.
        /// </param>
        /// <param name="fileType">
        /// The file Type.
        /// </param>
        /// <returns>
        /// The <see cref="IFile"/>.
        /// </returns>
        public IFile GetStoragePath(string fileName, IStation station, FileType fileType)
        {
            // station.Tour must not be null, because its tour number goes into the path.
            var result = new FileEx
                {
                    FileName = fileName,
                    Type = fileType,
                    StationId = station.CarloStationId,
                    ToNr = station.Tour.CarloTourNr,
                    TaNr = station.TaNr
                };

            // FileName holds the bare name until this line, then the full path built from the
            // other fields. The file is never added to the database.
            result.FileName = FileStorageHelper.GenerateFullPath(result);

            return result;
        }

        /// <summary>
        /// The add pending file.
        /// </summary>
        /// <param name="designation">
        /// The designation.
        /// </param>
        /// <param name="carloTourNr">
        /// The carlo tour nr.
        /// </param>
        /// <param name="transportOrder">
        /// The transport order.
        /// </param>
        /// <param name="carloStationId">
        /// The carlo station id.
        /// </param>
        /// <param name="positionId">
        /// The position id.
        /// </param>
        /// <param name="referenceGuid">
        /// The reference guid.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// The <see cref="IFile"/>.
        /// </returns>
        public IFile AddPendingFile(
            string designation, 
            long carloTourNr, 
            long transportOrder, 
            long carloStationId, 
            long? positionId, 
            Guid? referenceGuid, 
            FileType type)
        {
            log.DebugFormat(
                "AddPendingFile {0} {1} {2} {3} {4} {5}", 
                carloTourNr, 
                transportOrder, 
                designation, 
                carloStationId, 
                type, 
                referenceGuid);

            var file = database.FileSet.Create();

            file.ToNr = carloTourNr;
            file.TaNr = transportOrder;
            file.StationId = carloStationId;
            file.Type = type;
            file.MessageGuid = referenceGuid;
            file.Transmitted = TransmissionStatus.Pending;
            
            file.FileName = designation;

            // GenerateFullPath reads the designation and the fields set above, so it must run
            // after them. Its result then replaces FileName.
            file.FileName = FileStorageHelper.GenerateFullPath(file);

            // Create does not add the file to the set. It becomes visible and persisted only after
            // AddElem and Save.
            database.FileSet.AddElem(file);
            database.FileSet.Save();

            // Only photographs, binary data and signatures are attached to the vehicle's company.
            // This needs a vehicle session with a vehicle.
            if (file.Type == FileType.Photograph || file.Type == FileType.Bineary || file.Type == FileType.Signature)
            {
                CompanyEx.AddFile(database.VehicleSession.Vehicle.Company, file);
            }

            // Listeners are told only after the file has been saved and attached.
            this.OnFileAdded(file);

            return file;
        }

        /// <summary>
        ///     The get file.
        /// </summary>
        /// <param name="fileGuid">
        ///     The file guid.
        /// </param>
        /// <returns>
        ///     The <see cref="IFile" />.
        /// </returns>
        public IFile GetFile(Guid fileGuid)
        {
            try
            {
                // An error while reading the set is logged and gives null, the same as a Guid that
                // is not found.
                return database.FileSet.Values.FirstOrDefault(f => f.Guid == fileGuid);
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Stores the content read from the stream as a new file named by the caller (its station type).
        /// </summary>
        public async Task<IFile> AddNewFileAsync(long tonr, long transportOrder, string stationType, long stationId, FileType fileType, bool pending, System.IO.Stream buffer, Guid? referenceGuid = null, long? positionId = null)
        {
            using (var content = new System.IO.MemoryStream())
            {
                await buffer.CopyToAsync(content);
                return await this.AddNewFileAsync(tonr, transportOrder, stationType, stationId, fileType, pending, content.ToArray(), referenceGuid, positionId);
            }
        }

        /// <summary>
        /// The add new file.
        /// </summary>
        /// <param name="tonr">
        /// The tonr.
        /// </param>
        /// <param name="tanr">
        /// The tanr.
        /// </param>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="stationId">
        /// The station id.
        /// </param>
        /// <param name="fileType">
        /// The file type.
        /// </param>
        /// <param name="pending">
        /// The pending.
        /// </param>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        /// <param name="referenceGuid">
        /// The reference guid.
        /// </param>
        /// <param name="positionId">
        /// The position id.
        /// </param>
        /// <returns>
        /// The <see cref="IFile"/>.
        /// </returns>
        public async Task<IFile> AddNewFileAsync(
            long tonr, 
            long tanr, 
            string fileName, 
            long stationId, 
            FileType fileType, 
            bool pending, 
            byte[] buffer,
            Guid? referenceGuid = null, 
            long? positionId = null)
        {
            log.DebugFormat(
                "AddNewFileAsync {0} {1} {2} {3} {4} {5}", tonr, tanr, fileName, stationId, fileType, buffer != null ? buffer.Length : -1);
            // A copy is taken before the await, so later changes by the caller to buffer do not
            // change what is written.
            byte[] tempBuffer = (byte[])buffer.Clone();

            var file = this.database.FileSet.Create();

            file.ToNr = tonr;
            file.TaNr = tanr;
            file.StationId = stationId;
            file.Type = fileType;
            file.FileName = fileName;
            file.MessageGuid = referenceGuid;
            // pending maps to Pending, and any other value maps to Waiting.
            file.Transmitted = pending ? TransmissionStatus.Pending : TransmissionStatus.Waiting;

            log.DebugFormat(
                "++AddNewFileAsync {0} {1} {2} {3} {4} {5}", tonr, tanr, fileName, stationId, fileType, buffer.Length);
            // The content is written before the record is added and saved, so a failed write
            // leaves no record.
            await file.WriteAsync(tempBuffer, 0, tempBuffer.Length, true);

            database.FileSet.AddElem(file);
            database.FileSet.Save();

            if (file.Type == FileType.Photograph || file.Type == FileType.Bineary || file.Type == FileType.Signature)
            {
                CompanyEx.AddFile(database.VehicleSession.Vehicle.Company, file);
            }

            log.DebugFormat(
                "--AddNewFileAsync {0} {1} {2} {3} {4} {5}", tonr, tanr, fileName, stationId, fileType, buffer.Length);
            this.OnFileAdded(file);

            return file;
        }

        /// <summary>
        /// The add new file.
        /// </summary>
        /// <param name="tonr">
        /// The tonr.
        /// </param>
        /// <param name="tanr">
        /// The tanr.
        /// </param>
        /// <param name="stationId">
        /// The station id.
        /// </param>
        /// <param name="fileType">
        /// The file type.
        /// </param>
        /// <param name="pending">
        /// The pending.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="referenceGuid">
        /// The reference guid.
        /// </param>
        /// <param name="positionId">
        /// The position id.
        /// </param>
        /// <returns>
        /// The <see cref="IFile"/>.
        /// </returns>
        public async Task<IFile> AddNewFileAsync(
            long tonr, long tanr, long stationId, FileType fileType, bool pending, string path,
            Guid? referenceGuid = null, long? positionId = null)
        {
            log.DebugFormat(
                "AddNewFileAsync {0} {1} {2} {3} {4}", tonr, tanr, stationId, fileType, path);
            try
            {
                // When no file has this path, the default pair's Value is null, so a new file is
                // created. An existing match is returned unchanged, whatever the other arguments.
                var file = database.FileSet.FirstOrDefault(i => i.Value.FileName == path).Value;

                if (file != null)
                {
                    return file;
                }

                file = this.database.FileSet.Create();

                file.ToNr = tonr;
                file.TaNr = tanr;
                file.StationId = stationId;
                file.Type = fileType;
                file.MessageGuid = referenceGuid;
                file.Transmitted = pending ? TransmissionStatus.Pending : TransmissionStatus.Waiting;

                log.DebugFormat(
                    "++AddNewFileAsync {0} {1} {2} {3} {4}", tonr, tanr, stationId, fileType, path);
                // The content is copied before the file is added and saved, so a failed copy adds
                // no record.
                await file.CopyAsync(path);

                database.FileSet.AddElem(file);
                database.FileSet.Save();

                // This overload also attaches Document files to the company, not just photos,
                // binary data and signatures.
                if (file.Type == FileType.Photograph || file.Type == FileType.Bineary || file.Type == FileType.Document ||
                    file.Type == FileType.Signature)
                {
                    CompanyEx.AddFile(database.VehicleSession.Vehicle.Company, file);
                }

                log.DebugFormat(
                    "--AddNewFileAsync {0} {1} {2} {3} {4}", tonr, tanr, stationId, fileType, path);
                this.OnFileAdded(file);

                return file;
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown here, unlike the lookup methods, which swallow
                // them.
                log.Error(e);
                throw;
            }
        }

        /// <summary>
        ///     The remove file.
        /// </summary>
        /// <param name="file">
        ///     The file.
        /// </param>
        /// <param name="mark">
        ///     The mark - internal.
        /// </param>
        public Task RemoveFileAsync(IFile file, bool mark)
        {
            var fileEx = file as IFileEx;
            if (fileEx == null)
            {
                log.ErrorFormat("RemoveFileAsync incorrect file type {0} {1}", file.Guid, file.FileName);
                // A file that is not an IFileEx is only logged. It is not removed, and the task
                // completes with false.
                return Task.FromResult(false);
            }

            log.DebugFormat("RemoveFileAsync {0} ", file);

            try
            {
                // PDF and TachoFRO files have no entry removed from the JSON context. Every other
                // type does.
                if (file.Type != FileType.PDF && file.Type != FileType.TachoFRO)
                {
                    this.database.ContextJson.DeleteFile(file);
                }

                if (database.FileSet.ContainsKey(file.Guid))
                {
                    // A failed Binary file removed with mark set is kept in the set and flagged
                    // Mandatory instead of being dropped. Its content is still deleted below,
                    // since only Sucessfull skips deletion.
                    if ((file.Transmitted == TransmissionStatus.Failed) && (file.Type == FileType.Bineary) && mark)
                    {
                        file.Transmitted = TransmissionStatus.Mandatory;
                    }
                    else
                    {
                        database.FileSet.Remove(file.Guid);
                    }
                }

                // The content is deleted for any status except Sucessfull, including a file just
                // flagged Mandatory. A sent file keeps its content.
                if (file.Transmitted != TransmissionStatus.Sucessfull)
                {
                    return fileEx.DeleteAsync();
                }

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        ///     The update file.
        /// </summary>
        /// <param name="file">
        ///     The file.
        /// </param>
        public Task UpdateFileAsync(IFile file)
        {
            var fileEx = file as IFileEx;
            if (fileEx == null)
            {
                log.ErrorFormat("RemoveFileAsync incorrect file type {0} {1}", file.Guid, file.FileName);
                return Task.FromResult(false);
            }

            // A file that is not an IFileEx gets a completed task. Otherwise the update is left to
            // the file itself.
            return fileEx.UpdateAsync();
        }

        /// <summary>
        /// The write async.
        /// </summary>
        /// <param name="file">
        /// The file.
        /// </param>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        public async Task WriteAsync(IFile file, byte[] buffer)
        {
            var fileEx = file as IFileEx;
            if (fileEx == null)
            {
                // A file that is not an IFileEx is only logged, and nothing is written.
                log.ErrorFormat("WriteAsync incorrect file type {0} {1}", file.Guid, file.FileName);
                return;
            }

            await fileEx.WriteAsync(buffer, 0, buffer.Length, true);
        }

        /// <summary>
        /// The is file added.
        /// </summary>
        /// <param name="fileType">
        /// The file type.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsFileAdded(FileType fileType, string path)
        {
            try
            {
                // The match is on type and exact path together. An error while reading is logged
                // and gives false.
                return database.FileSet.Values.Any(f => f.Type == fileType && f.FileName == path);
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// The on file added.
        /// </summary>
        /// <param name="file">
        /// The file.
        /// </param>
        protected virtual void OnFileAdded(IFile file)
        {
            log.DebugFormat("OnFileAdded {0}", file);
            // The handler is read once, so a listener unsubscribing at the same moment cannot
            // cause a null call.
            this.FileAdded?.Invoke(this, file);
        }
    }
}
