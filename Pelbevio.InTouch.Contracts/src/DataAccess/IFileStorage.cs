/*
 * Creates attachments for a station, a tour or a message Guid, adds log files, and removes, marks,
 * restores, clones or sends files.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	using System;
	using InTouchService.Contracts;

    public interface IFileStorage
	{
		IFile SignatureBackgroundFile { get; }

		Task<IFileEx> AddLogFileAsync(string path);

        /// <summary>
        /// The three Create methods share one shape: parent defaults to null and overwrite to
        /// false, while documentCategoryId must always be passed, with null allowed.
        /// </summary>
        Task<IFileEx> CreateStationAttachmentAsync(string name,
            FileType type,
            IStation station,
            long? documentCategoryId,
            IFileEx parent = null, bool overwrite = false);

        Task<IFileEx> CreateTourAttachmentAsync(string name,
            FileType type,
            ITour tour,
            long? documentCategoryId,
            IFileEx parent = null, bool overwrite = false);

        Task<IFileEx> CreateMessageAttachmentAsync(string name,
            FileType type,
            Guid guid,
            long? documentCategoryId,
            IFileEx parent = null, bool overwrite = false);

		Task RemoveFileAsync( IFile file );

		/// <summary>
		/// This is the only removal variant that takes saveChanges, which defaults to true.
		/// </summary>
		Task MarkAsRemoveFileAsync( IFile file, bool saveChanges = true );

        Task MarkAsSoftRemoveFileAsync(IFile file);

        Task RestoreFileAsync(IFileEx file);

		void SendFile( IFile file );

		Task<IFileEx> CloneFileAsync( IFileEx file);
	}
}
