/*
 * Creates, restores, clones and removes file records in the database's FileSet, and keeps the
 * vehicle company's file list and each file's transmission status in step with them. The create
 * methods fill a new record with tour, station or message data and then hand it to
 * AddPendingFileAsync, which stamps the session, builds the full path, adds the record, saves, and
 * registers some types with the company. The removal methods first detach a file from the company
 * and its parent. Hard removal also deletes the local content unless it was sent, and it walks
 * down the revision chain. Saves go through FileSet.SaveAsync.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
	/// <summary>
	/// File storage implementation.
	/// </summary>
	internal class FileStorage : IFileStorage
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(FileStorage));

		/// <summary>
		/// Holds both FileSet and VehicleSession; all members of this class reach storage and the
		/// current vehicle through it.
		/// </summary>
		private readonly IDatabase database;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileStorage"/> class.
		/// Default constructor.
		/// </summary>
		/// <param name="database">The database.</param>
		public FileStorage(IDatabase database)
		{
			this.database = database;
		}

		/// <summary>
		/// Gets the signature background file.
		/// </summary>
		/// <value>
		/// The signature background file.
		/// </value>
		public IFile SignatureBackgroundFile
		{
			get
			{
				var session = database.VehicleSession;
				// Before a vehicle session exists the property yields null, so callers must check
				// for null.
				if (session == null)
				{
					return null;
				}

				return session.Vehicle.SignatureBackgroundFile();
			}
		}

		/// <summary>
		/// Creates the station attachment asynchronously.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		/// <param name="station">The station.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
		/// <returns></returns>
		public async Task<IFileEx> CreateStationAttachmentAsync(string name, FileType type, IStation station, long? documentCategoryId, IFileEx parent = null, bool overwrite = false)
		{
			var newFile = database.FileSet.Create();
			newFile.ToNr = station.Tour.CarloTourNr;
			newFile.TaNr = station.TaNr;
			newFile.StationId = station.CarloStationId;
			newFile.Type = type;
			newFile.Transmitted = TransmissionStatus.Pending;
			// When name is null, unloading stations get StringType.Unloading and every other
			// station type gets StringType.Loading. AddPendingFileAsync passes the record to
			// FileStorageHelper.GenerateFullPath, and the result replaces this name.
			newFile.FileName = name ?? $"{(station.Type == StationType.unloading ? StringType.Unloading : StringType.Loading)}";
			newFile.DocumentCategoryId = documentCategoryId;
			// Runs after all fields are set, because it saves the record and picks the company
			// registration by Type.
			await AddPendingFileAsync(newFile, parent, overwrite);
			return newFile;
		}

		/// <summary>
		/// Creates the tour attachment asynchronously.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		/// <param name="tour">The tour.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
		/// <returns></returns>
		public async Task<IFileEx> CreateTourAttachmentAsync(string name, FileType type, ITour tour, long? documentCategoryId, IFileEx parent = null, bool overwrite = false)
		{
			var newFile = database.FileSet.Create();
			newFile.ToNr = tour.CarloTourNr;
			newFile.Type = type;
			newFile.Transmitted = TransmissionStatus.Pending;
			// Tour attachments carry only the tour number; TaNr and StationId stay unset, unlike
			// on station attachments.
			newFile.FileName = name ?? "Tour";
			newFile.DocumentCategoryId = documentCategoryId;
			await AddPendingFileAsync(newFile, parent, overwrite);
			return newFile;
		}

		/// <summary>
		/// create attachment file asynchronously with relation to the message.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">FileType.</param>
		/// <param name="guid">Message guid</param>
		/// <param name="parent">The parent.</param>
		/// <param name="overwrite">if set to <c>true</c>[overwrite].</param>
		/// <returns></returns>
		public async Task<IFileEx> CreateMessageAttachmentAsync(string name, FileType type, Guid guid, long? documentCategoryId, IFileEx parent = null, bool overwrite = false)
		{
			var newFile = database.FileSet.Create();
			// Message attachments are linked only by MessageGuid and carry no tour or station
			// numbers.
			newFile.MessageGuid = guid;
			newFile.Type = type;
			newFile.Transmitted = TransmissionStatus.Pending;
			newFile.FileName = name ?? "Message";
			newFile.DocumentCategoryId = documentCategoryId;
			await AddPendingFileAsync(newFile, parent, overwrite);
			return newFile;
		}

		/// <summary>
		/// Adds the log file.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns></returns>
		public async Task<IFileEx> AddLogFileAsync(string path)
		{
			log.Debug("AddLogFile " + path);
			try
			{
				// FirstOrDefault on the dictionary yields a default pair whose Value is null when
				// no FileName matches, so a path that was already added returns its existing
				// record instead of a duplicate.
				var existingLogFile = database.FileSet.FirstOrDefault(i => i.Value.FileName == path).Value;
				if (existingLogFile != null)
				{
					log.Debug("AddLogFile " + path + " file exists");
					return existingLogFile;
				}

				var file = database.FileSet.Create();
				file.Type = FileType.Log;
				// Needs an open vehicle session; if there is none, reading SessionId throws, and
				// the catch below logs and rethrows.
				file.SessionId = database.VehicleSession.SessionId;
				log.Trace("++Add new file to " + path + " ");
				// The content is copied before AddElem, so a failed copy leaves FileSet without
				// the new record.
				await file.CopyAsync(path);
				database.FileSet.AddElem(file);
				await SaveChangesAsync();
				log.Trace("--Add new file to " + path);
				return file;
			}
			catch (Exception ex)
			{
				log.Error(ex);
				// Unlike the removal methods, this method rethrows after logging, so failures
				// reach the caller.
				throw;
			}
		}

		/// <summary>
		/// Removes the file asynchronously.
		/// </summary>
		/// <param name="file">The file.</param>
		public async Task MarkAsRemoveFileAsync(IFile file, bool saveChanges = true)
		{
			log.Debug($"RemoveFileAsync {file} ");
			var localFile = file as IFileEx;
			// Usages is filled by InTouchStorage each time it hands the file out. A file held by
			// more than one usage is left untouched and nothing is saved.
			if (localFile != null && localFile.Usages.Count > 1)
			{
				// it is used from other files
				return;
			}

			try
			{
				// Detaches the file from the company and its parent and marks it Deleted before
				// the content is touched.
				RemoveFromStorage(file);

				// RemoveFromStorage has just set Transmitted to Deleted for records found in
				// FileSet, so the Sent check there only spares content of a Sent file that was not
				// in FileSet.
				await RemoveFromDiskAsync(file);

				// A file that is not an IFileEx makes this cast throw; the catch logs it and the
				// save is skipped.
				var revision = ((IFileEx)file).Revision;
				if (revision != null)
				{
					((IFileEx)file).Revision = null;
					// The link is cleared before recursing with saveChanges false, so the whole
					// revision chain is removed with one save at the top-level call. A revision
					// still held by other usages is kept by the check above.
					await MarkAsRemoveFileAsync(revision, false);
				}

				if (saveChanges)
				{
					await SaveChangesAsync();
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, and the caller gets no signal.
				log.Error(ex);
			}
		}

		/// <summary>
		/// Detaches the file and marks it Deleted, then saves, but keeps its local content and
		/// revision, and skips the usage check.
		/// </summary>
		public async Task MarkAsSoftRemoveFileAsync(IFile file)
		{
			log.Debug($"Removing file {file} from storage without deleting it.");
			try
			{
				RemoveFromStorage(file);
				await SaveChangesAsync();
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// Restores the file asynchronously.
		/// </summary>
		/// <param name="file">The file.</param>
		public async Task RestoreFileAsync(IFileEx file)
		{
			log.Debug($"RestoreFileAsync {file}");
			// The record is added and saved only when its Guid is missing, so restoring a record
			// that is still present does not add it twice.
			if (!database.FileSet.ContainsKey(file.Guid))
			{
				database.FileSet.AddElem(file);
				await SaveChangesAsync();
			}

			// Only damage and carrier damage avisation files are registered with the company
			// again.
			if (file.Type == FileType.Damage ||
				file.Type == FileType.CarrierDamageAvisation)
			{
				database.VehicleSession.Vehicle.Company.AddFile(file);
			}

			// Sent or Deleted files go back to Pending so they are transmitted again; this change
			// comes after the save above and is not saved by this method.
			if (file.Transmitted == TransmissionStatus.Sent ||
				file.Transmitted == TransmissionStatus.Deleted)
			{
				file.Transmitted = TransmissionStatus.Pending;
			}
		}

		/// <summary>
		/// Sends the file when the next tour action will be sent.
		/// </summary>
		/// <param name="file">The file.</param>
		public void SendFile(IFile file)
		{
			file.Transmitted = TransmissionStatus.Force;
			SaveChangesAsync();
		}

		/// <summary>
		/// Clones the file asynchronously.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <returns></returns>
		public async Task<IFileEx> CloneFileAsync(IFileEx file)
		{
			// Copies metadata only, with no content copy. The clone is always a TourDocument
			// whatever the source type, keeps the parent through ParentGuid, and does not get
			// SessionId or Revision.
			var tmpFile = database.FileSet.Create();
			tmpFile.Checksum = file.Checksum;
			tmpFile.ParentGuid = file.ParentGuid;
			tmpFile.Length = file.Length;
			tmpFile.Transmitted = TransmissionStatus.Pending;
			tmpFile.ToNr = file.ToNr;
			tmpFile.TaNr = file.TaNr;
			tmpFile.StationId = file.StationId;
			tmpFile.Type = FileType.TourDocument;
			tmpFile.FileName = file.FileName;
			tmpFile.DocumentCategoryId = file.DocumentCategoryId;
			tmpFile.MessageGuid = file.MessageGuid;

			database.FileSet.AddElem(tmpFile);
			await SaveChangesAsync();
			database.VehicleSession.Vehicle.Company.AddFile(tmpFile);
			return tmpFile;
		}

		public async Task RemoveFileAsync(IFile file)
		{
			log.Debug($"RemoveFileAsync {file} ");
			try
			{
				// Log and signature files stay in the company list; every other type is removed
				// from it.
				if (file.Type != FileType.Log &&
					file.Type != FileType.Signature)
				{
					database.VehicleSession.Vehicle.Company.RemoveFile(file);
				}

				if (database.FileSet.ContainsKey(file.Guid))
				{
					// Unlike MarkAsRemoveFileAsync, this drops the record from FileSet instead of
					// marking it Deleted, and it neither checks usages nor follows revisions.
					database.FileSet.Remove(file.Guid);
				}

				if (file.Transmitted != TransmissionStatus.Sent)
				{
					await ((IFileEx)file).DeleteAsync();
				}

				await SaveChangesAsync();
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// Parent is set after AddElem but before the save, so both are persisted together. Company
		/// registration comes after the save and covers only the Damage, GlobalBackground,
		/// SignGlobalBackground and TourDocument types.
		/// </summary>
		private async Task AddPendingFileAsync(IFileEx file, IFileEx parent, bool overwrite)
		{
			log.Debug($"AddPendingFile {file} ");
			file.SessionId = database.VehicleSession.SessionId;
			file.FileName = FileStorageHelper.GenerateFullPath(file, overwrite);
			database.FileSet.AddElem(file);
			file.Parent = parent;
			await SaveChangesAsync();
			if (file.Type == FileType.Damage ||
				file.Type == FileType.GlobalBackground ||
				file.Type == FileType.SignGlobalBackground ||
				file.Type == FileType.TourDocument)
			{
				database.VehicleSession.Vehicle.Company.AddFile(file);
			}
		}

		/// <summary>
		/// Does not save. The record stays in FileSet; only records found there are marked Deleted
		/// with Sent reset, while the company list and the parent link are cleared in either case.
		/// </summary>
		private void RemoveFromStorage(IFile file)
		{
			database.VehicleSession.Vehicle.Company.RemoveFile(file);
			if (database.FileSet.ContainsKey(file.Guid))
			{
				file.Transmitted = TransmissionStatus.Deleted;
				if (file is IFileEx localFile)
				{
					localFile.Sent = false;
				}
			}

			if (file.Parent != null)
			{
				file.Parent = null;
			}
		}

		private async Task RemoveFromDiskAsync(IFile file)
		{
			// Content of a file already Sent is kept on disk; anything else that is an IFileEx is
			// deleted.
			if (file.Transmitted != TransmissionStatus.Sent)
			{
				var localFile = file as IFileEx;
				if (localFile != null)
				{
					await localFile.DeleteAsync();
				}
			}
		}

		private Task SaveChangesAsync()
		{
			return database.FileSet.SaveAsync();
		}
	}
}
