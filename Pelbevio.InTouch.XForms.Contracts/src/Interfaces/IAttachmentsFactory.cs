/*
 * Produces media files and turns them into attachments. Pictures come from the camera or gallery,
 * documents from a picker or a scan session, and temporary files from a stream, a path or a name.
 * These files then become message, station or checklist item attachment view models, or IFileEx
 * files with an optional parent.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Views;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IAttachmentsFactory
    {
        ImageQualityProfile MediumQualityProfile { get; }
        /// <summary>
        /// The picking methods take an optional ImageQualityProfile and document category, both
        /// null when omitted; MediumQualityProfile is one profile callers can pass.
        /// </summary>
        Task<ICrossMediaFile> TakePictureAsync(ImageQualityProfile profile = null, long? documentCategoryId = null);
        Task<ICrossMediaFile> PickGalleryPictureAsync(ImageQualityProfile profile = null, long? documentCategoryId = null);
        Task<IEnumerable<ICrossMediaFile>> PickGalleryPicturesAsync(ImageQualityProfile profile = null, long? documentCategoryId = null);
        Task<IEnumerable<ICrossMediaFile>> PickDocumentsAsync(long? documentCategoryId = null);
        /// <summary>
        /// The returned IDocumentScanning is IDisposable, so the caller owns it and must dispose
        /// it.
        /// </summary>
        Task<IDocumentScanning> ScanDocumentAsync();
        /// <summary>
        /// Three overloads build a temporary file from a stream plus an extension, from an existing
        /// path, or from a name plus an extension; here the category defaults to 0, not null as in
        /// the picking methods.
        /// </summary>
        ICrossMediaFile CreateTempFile(Stream stream, string extension, long documentCategoryId = 0);
        ICrossMediaFile CreateTempFile(string filePath, long documentCategoryId = 0);
        ICrossMediaFile CreateTempFile(string fileName, string extension, long documentCategoryId = 0);
        Task<IMessageAttachmentViewModel> CreateMessageAttachmentAsync(ICrossMediaFile mediaFile);
        /// <summary>
        /// The attachment variants return a view model, while the matching file variants below
        /// return an IFileEx and also take a parent IFileEx.
        /// </summary>
        Task<IStopDetailsAttachmentViewModel> CreateStationAttachmentAsync(IStation station, FileType type, ICrossMediaFile mediaFile, bool appendCurrentFileName = true);
        Task<IFileEx> CreateStationFileAsync(IStation station, FileType type, ICrossMediaFile mediaFile, IFileEx parent, bool appendCurrentFileName = true);
        Task<IChecklistItemDocumentAttachmentViewModel> CreateChecklistItemAttachmentAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, ICrossMediaFile mediaFile);
        Task<IFileEx> CreateChecklistItemFileAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, ICrossMediaFile mediaFile, IFileEx parent);
        /// <summary>
        /// Makes an attachment file with no content from just an extension; overwrite is required,
        /// with no default.
        /// </summary>
        Task<IFileEx> CreateEmptyChecklistItemAttachmentAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, string extension, bool overwrite);
        /// <summary>
        /// removeParent is false when omitted.
        /// </summary>
        Task RemoveAttachmentAsync(IFile file, bool removeParent = false);
    }
}
