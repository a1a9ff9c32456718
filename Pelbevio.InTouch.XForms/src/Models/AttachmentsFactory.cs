/*
 * Turns photos, camera shots, picked documents and scans chosen by the user into ICrossMediaFile
 * objects, then stores them as station, message or checklist attachments. Each pick method first
 * checks a platform permission. It then resolves a document category on the main thread, asking
 * the user when several match. It calls the platform picker and wraps each result with the given
 * image quality profile. The Create methods copy a media file's stream into a file obtained from
 * fileStorage or checklistHelper and build a view model for it through the view model factory.
 * Creating a station file or removing an attachment also triggers repository synchronization.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.InTouch.XForms.Utils.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Pelbevio.InTouch.XForms.AppResources.Properties.Strings;
using MediaPickerOptions = Plugin.Media.Abstractions.StoreCameraMediaOptions;
using MediaPicker = Xamarin.Essentials.MediaPicker;
using FilePicker = Xamarin.Essentials.FilePicker;
using FilePickerFileType = Xamarin.Essentials.FilePickerFileType;
using MediaFile = Plugin.Media.Abstractions.MediaFile;
using PickOptions = Xamarin.Essentials.PickOptions;
using FilePickerFile = Xamarin.Essentials.FileResult;

namespace Pelbevio.InTouch.XForms.Models
{
	internal sealed class AttachmentsFactory : IAttachmentsFactory
	{
		private readonly IFileStorage fileStorage;

		private readonly ICheckListHelper checklistHelper;

		private readonly INavigationService navigationService;

		private readonly IViewModelFactory modelFactory;

		private readonly IDataRepository dataRepository;

		private readonly IDataRepositoryChangeTrigger changeTrigger;

		/// <summary>
		/// Filter used with FilePicker.PickMultipleAsync on non-iOS platforms, limiting the gallery
		/// picker to image types; it is static and shared by every instance.
		/// </summary>
		private readonly static PickOptions imagePickOptions = new PickOptions() { FileTypes = FilePickerFileType.Images };

		/// <summary>
		/// Camera options passed to TakePhotoAsync: photo metadata is kept, and the shot is not
		/// copied into the device album.
		/// </summary>
		private readonly static MediaPickerOptions storeCameraMediaOptions = new MediaPickerOptions { SaveMetaData = true, SaveToAlbum = false };

		/// <summary>
		/// Holds the CrossMedia initialization task, which TakePictureAsync awaits before capturing
		/// so the camera plugin is ready.
		/// </summary>
		private Task<bool> captureInitTask;

		public ImageQualityProfile MediumQualityProfile { get; } = new ImageQualityProfile(92, SkiaSharp.SKFilterQuality.Medium, 0.5f);

		public AttachmentsFactory(IFileStorage fileStorage, ICheckListHelper checklistHelper, INavigationService navigationService, IViewModelFactory modelFactory, IDataRepository dataRepository, IDataRepositoryChangeTrigger changeTrigger)
		{
			// Initialization is dispatched to the main thread without being awaited, so the field
			// may still be null when TakePictureAsync first runs; that method starts
			// initialization itself in that case.
			_ = DeviceEx.InvokeOnMainThreadAsync(() => { captureInitTask = CrossMedia.Current.Initialize(); }, false);
			this.fileStorage = fileStorage;
			this.checklistHelper = checklistHelper;
			this.navigationService = navigationService;
			this.modelFactory = modelFactory;
			this.dataRepository = dataRepository;
			this.changeTrigger = changeTrigger;
		}

		public async Task<ICrossMediaFile> PickGalleryPictureAsync(ImageQualityProfile profile = null, long? documentCategoryId = null)
		{
			// Without permission, the callback shows an alert with a settings button and the
			// method returns null without opening a picker.
			if (!await Permissions.IsPickPicturePermissionGrantedAsync(true, () => navigationService.DisplayMessageAlertAsync(Strings.Notification_Permission_Title, Strings.Notification_Permission_Photo, Strings.Alert_Settings, Strings.Dialog_Ok)))
			{
				return null;
			}

			return await DeviceEx.InvokeOnMainThreadAsync(async () =>
			{
				// A category supplied by the caller, including 0, skips the category prompt
				// entirely.
				if (!documentCategoryId.HasValue)
				{
					try
					{
						documentCategoryId = await GetDocumentCategoryIdAsync(a => a.GalleryAction);
					}
					catch
					{
						// GetDocumentCategoryIdAsync throws when the user dismisses the category
						// dialog, so cancelling ends the pick with null instead of propagating the
						// exception.
						return default;
					}
				}

				// The result is null when the user cancels the photo picker, and the method then
				// returns null.
				FilePickerFile pickerFile = await MediaPicker.PickPhotoAsync();
				if (pickerFile is not null)
				{
					return new CrossMediaFile(pickerFile, profile, documentCategoryId);
				}
				return null;
			}, false);
		}

		public async Task<IEnumerable<ICrossMediaFile>> PickGalleryPicturesAsync(ImageQualityProfile profile = null, long? documentCategoryId = null)
		{
			if (!await Permissions.IsPickPicturePermissionGrantedAsync(true, () => navigationService.DisplayMessageAlertAsync(Strings.Notification_Permission_Title, Strings.Notification_Permission_Photo, Strings.Alert_Settings, Strings.Dialog_Ok)))
			{
				return Enumerable.Empty<ICrossMediaFile>();
			}

			return await DeviceEx.InvokeOnMainThreadAsync(async () =>
			{
				if (!documentCategoryId.HasValue)
				{
					try
					{
						documentCategoryId = await GetDocumentCategoryIdAsync(a => a.GalleryAction);
					}
					catch
					{
						return Enumerable.Empty<ICrossMediaFile>();
					}
				}

				// XfInTouchTos-FR-081
				List<FilePickerFile> pickerFiles = null;
				// On iOS only one photo is picked. If it is cancelled, the list holds a single
				// null entry, which the filter below removes.
				if (Device.RuntimePlatform == Device.iOS)
				{
					// On iOS the MultiImages Pickup is buggy. iOS opens some Images multiple times from different sources (cache, storage,...)
					// This can result in Memory Out of Memory Issues (more then 2GB), when opening Images with high resolution
					pickerFiles = new List<FilePickerFile>
					{
						await MediaPicker.PickPhotoAsync()
					};
				}
				else
				{
					// Android runs Out of Memory when opening Multi Images from Gallery.
					// Therefore we have write the Shared Images to the local directory AFTER opening and modifying them
					pickerFiles = (await FilePicker.PickMultipleAsync(imagePickOptions))?.ToList();
				}

				// A null list means the file picker was cancelled. Null entries are skipped, so
				// the result can be shorter than the picked list, and every path with no result
				// returns an empty sequence rather than null.
				if (pickerFiles is not null && pickerFiles.Any())
				{
					List<ICrossMediaFile> mediaFiles = new List<ICrossMediaFile>();
					foreach (var pickerFile in pickerFiles.Where(f => f is not null))
					{
						mediaFiles.Add(new CrossMediaFile(pickerFile, profile, documentCategoryId));
					}
					return mediaFiles;
				}
				return Enumerable.Empty<ICrossMediaFile>();
			}, false);
		}

		public async Task<ICrossMediaFile> TakePictureAsync(ImageQualityProfile profile = null, long? documentCategoryId = null)
		{
			// Capture also requires MediaPicker.IsCaptureSupported, so a device without a camera
			// returns null just as a denied permission does.
			if (!await Permissions.IsTakePicturePermissionGrantedAsync(true, () => navigationService.DisplayMessageAlertAsync(Strings.Notification_Permission_Title, Strings.Notification_Permission_Camera, Strings.Alert_Settings, Strings.Dialog_Ok)) || !MediaPicker.IsCaptureSupported)
			{
				return null;
			}

			return await DeviceEx.InvokeOnMainThreadAsync(async () =>
			{
				// Reuses the task started in the constructor, or starts initialization here if it
				// is not yet assigned; awaiting a task that has already completed returns at once.
				captureInitTask ??= CrossMedia.Current.Initialize();
				await captureInitTask;

				if (!documentCategoryId.HasValue)
				{
					try
					{
						documentCategoryId = await GetDocumentCategoryIdAsync(a => a.TakePictureAction);
					}
					catch
					{
						return default;
					}
				}

				MediaFile mediaFile = await CrossMedia.Current.TakePhotoAsync(storeCameraMediaOptions);
				if (mediaFile is not null)
				{
					return new CrossMediaFile(mediaFile, profile, documentCategoryId);
				}
				return null;
			}, false);
		}

		public async Task<IEnumerable<ICrossMediaFile>> PickDocumentsAsync(long? documentCategoryId = null)
		{
			// XfInTouchTos-FR-082
			if (await Permissions.IsStoragePermissionGrantedAsync(true))
			{
				// Unlike the image pickers, storage permission is checked without an explanatory
				// alert, and a denial reaches the final return with an empty sequence.
				return await DeviceEx.InvokeOnMainThreadAsync(async () =>
				{
					if (!documentCategoryId.HasValue)
					{
						try
						{
							documentCategoryId = await GetDocumentCategoryIdAsync(a => a.AttachDocumentAction);
						}
						catch
						{
							return Enumerable.Empty<ICrossMediaFile>();
						}
					}

					var pickerFiles = (await FilePicker.PickMultipleAsync())?.ToList();
					if (pickerFiles is not null && pickerFiles.Any())
					{
						List<ICrossMediaFile> mediaFiles = new List<ICrossMediaFile>();
						foreach (var pickerFile in pickerFiles.Where(f => f is not null))
						{
							// Documents get no image quality profile, so each file is wrapped with
							// a null profile.
							mediaFiles.Add(new CrossMediaFile(pickerFile, null, documentCategoryId));
						}
						return mediaFiles;
					}
					return Enumerable.Empty<ICrossMediaFile>();
				}, false);
			}
			return Enumerable.Empty<ICrossMediaFile>();
		}

		/// <summary>
		/// Passing null makes the scan prompt for a category.
		/// </summary>
		public Task<IDocumentScanning> ScanDocumentAsync() => ScanDocumentAsync(null);

		public async Task<IDocumentScanning> ScanDocumentAsync(long? documentCategoryId)
		{
			if (!documentCategoryId.HasValue)
			{
				try
				{
					documentCategoryId = await GetDocumentCategoryIdAsync(a => a.ScanDocumentAction);
				}
				catch
				{
					return null;
				}
			}

			var source = DocumentPageSource.Undefined;
			var mediaFiles = new List<ICrossMediaFile>();
			// Only the two listed answers continue; dismissing the dialog or any other result
			// returns null.
			var result = await navigationService.DisplaySingleChoiceDialogAsync(Document_Scanning_Choose, new[] { Document_Scanning_Camera, Document_Scanning_Gallery });
			if (result == Document_Scanning_Camera)
			{
				// A category that resolved to null is passed as 0, which stops TakePictureAsync
				// from prompting a second time. For example, with no matching assignment the ID is
				// null, the call receives 0, and the file is tagged with category 0.
				mediaFiles.Add(await TakePictureAsync(null, documentCategoryId ?? 0));
			}
			else if (result == Document_Scanning_Gallery)
			{
				// The source stays Undefined for camera pages and is set to StorageProvider only
				// for gallery pages.
				source = DocumentPageSource.StorageProvider;
				mediaFiles.AddRange(await PickGalleryPicturesAsync(null, documentCategoryId ?? 0));
			}
			else
			{
				return null;
			}

			// Drops null results, such as a cancelled capture, and files without a path, so a scan
			// returns null unless at least one usable page remains.
			var files = mediaFiles.Where(m => !string.IsNullOrWhiteSpace(m?.Path)).ToList();
			if (files.Count > 0)
			{
				return new DocumentScanning(files, source);
			}
			return null;
		}

		/// <summary>
		/// Runs in the background: it writes the station file, then builds the view model from a
		/// (file, station) tuple.
		/// </summary>
		public Task<IStopDetailsAttachmentViewModel> CreateStationAttachmentAsync(IStation station, FileType type, ICrossMediaFile mediaFile, bool appendCurrentFileName = true) =>
			DeviceEx.InvokeInBackgroundAsync(async () =>
			{
				IFileEx file = await CreateStationFileAsync(station, type, mediaFile, null, appendCurrentFileName);
				return await CreateAttachmentViewModelAsync<IStopDetailsAttachmentViewModel>((file, station));
			});

		public async Task<IFileEx> CreateStationFileAsync(IStation station, FileType type, ICrossMediaFile mediaFile, IFileEx parent, bool appendCurrentFileName = true)
		{
			//XfInTouchTos-TDR-311
			string fileName = appendCurrentFileName ? mediaFile.FileName : string.Empty;
			// The prefix comes from the station type: Source for source stations and Target for
			// any other type.
			string prefixStr = $"{(station.Type == StationType.Source ? StringType.Source : StringType.Target)}";
			// For example, "photo.jpg" on a source station becomes the Source prefix, an
			// underscore and "photo.jpg". A name that already contains the prefix is kept
			// unchanged, and an empty name or appendCurrentFileName set to false gives the prefix
			// alone.
			if (string.IsNullOrWhiteSpace(fileName))
			{
				fileName = prefixStr;
			}
			else if (!fileName.Contains(prefixStr))
			{
				fileName = prefixStr + "_" + fileName;
			}
			// The file entry is created with the media file's category and the optional parent
			// before any content is written.
			IFileEx file = await fileStorage.CreateStationAttachmentAsync(fileName, type, station, mediaFile.DocumentCategoryId, parent);
			using (var stream = mediaFile.GetStream())
			{
				await file.WriteAsync(stream);
			}
			// The file is sent and synchronization is triggered only after the stream has been
			// fully written and disposed.
			fileStorage.SendFile(file);
			changeTrigger.TriggerSynchronization();
			return file;
		}

		public Task<IMessageAttachmentViewModel> CreateMessageAttachmentAsync(ICrossMediaFile mediaFile) => DeviceEx.InvokeInBackgroundAsync(async () =>
		{
			Guid id = Guid.NewGuid();
			// Each message attachment is created under a new GUID; unlike station files, it is
			// neither sent nor followed by a synchronization trigger here.
			IFileEx file = await fileStorage.CreateMessageAttachmentAsync(mediaFile.FileName, FileType.Attachment, id, mediaFile.DocumentCategoryId);
			using (Stream stream = mediaFile.GetStream())
			{
				await file.WriteAsync(stream);
			}

			return await CreateAttachmentViewModelAsync<IMessageAttachmentViewModel>(file);
		});

		public Task<IChecklistItemDocumentAttachmentViewModel> CreateChecklistItemAttachmentAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, ICrossMediaFile mediaFile) =>
			DeviceEx.InvokeInBackgroundAsync(async () =>
			{
				// The checklist file has a null parent, and its view model is built from a (file,
				// storage, item) tuple.
				IFileEx file = await CreateChecklistItemFileAsync(checklistStorage, checklistItem, mediaFile, null);
				return await CreateAttachmentViewModelAsync<IChecklistItemDocumentAttachmentViewModel>((file, checklistStorage, checklistItem));
			});

		public async Task<IFileEx> CreateChecklistItemFileAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, ICrossMediaFile mediaFile, IFileEx parent)
		{
			// Only the extension of the media file name is passed on, so the helper decides the
			// rest of the file name.
			IFileEx file = await checklistHelper.CreateAttachmentAsync(checklistStorage, checklistItem, Path.GetExtension(mediaFile.FileName), mediaFile.DocumentCategoryId, parent);
			using (var stream = mediaFile.GetStream())
			{
				await file.WriteAsync(stream);
			}
			return file;
		}

		/// <summary>
		/// Creates a file with no content, category 0 and no parent; the overwrite flag is
		/// forwarded to the helper.
		/// </summary>
		public Task<IFileEx> CreateEmptyChecklistItemAttachmentAsync(IChecklistStorage checklistStorage, IChecklistItem checklistItem, string extension, bool overwrite) =>
			checklistHelper.CreateAttachmentAsync(checklistStorage, checklistItem, extension, 0, null, overwrite);

		public async Task RemoveAttachmentAsync(IFile file, bool removeParent = false)
		{
			if (removeParent)
			{
				// When removeParent is set, the parent is marked first, with false as the second
				// argument; a missing parent is skipped without error.
				if (file?.Parent is not null)
				{
					await fileStorage.MarkAsRemoveFileAsync(file.Parent, false);
				}
			}
			// The file itself is marked through the default overload, and synchronization is then
			// triggered once for both.
			await fileStorage.MarkAsRemoveFileAsync(file);
			changeTrigger.TriggerSynchronization();
		}

		/// <summary>
		/// Each CreateTempFile overload only wraps a stream, a path, or a name plus extension
		/// without touching file storage; the category defaults to 0.
		/// </summary>
		public ICrossMediaFile CreateTempFile(Stream stream, string extension, long documentCategoryId = 0) =>
			new CrossMediaFile(stream, extension, null, documentCategoryId);

		public ICrossMediaFile CreateTempFile(string filePath, long documentCategoryId = 0) =>
			new CrossMediaFile(filePath, documentCategoryId);

		public ICrossMediaFile CreateTempFile(string fileName, string extension, long documentCategoryId = 0) =>
			new CrossMediaFile(fileName, extension, documentCategoryId);

		/// <summary>
		/// The data is the file or tuple the factory uses to create a view model of type T.
		/// </summary>
		private async Task<T> CreateAttachmentViewModelAsync<T>(object data) where T : class, IAttachmentViewModel => await modelFactory.CreateViewModelAsync<T>(data);

		private async Task<long?> GetDocumentCategoryIdAsync(Func<IInTouchDocumentCategoryAssignment, bool> filter)
		{
			// The filter selects the assignments flagged for the current action; if the
			// configuration or its assignment list is missing, the array is null.
			var documentCategories = dataRepository.Configuration?.DocumentCategoryAssignments?.Where(filter).ToArray();
			// Exactly one match is returned without asking, while several matches open a
			// cancellable choice dialog that lists their designations.
			if (documentCategories?.Length == 1)
			{
				return documentCategories[0].DocumentCategoryId;
			}
			else if (documentCategories?.Any() == true)
			{
				// Cancelling the dialog gives null, which throws InvalidOperationException; each
				// caller catches it to abort its pick.
				return (await navigationService.DisplaySingleChoiceDialogAsync(Strings.Document_Category_Title, documentCategories, true, a => a.Designation))?.DocumentCategoryId
					?? throw new InvalidOperationException();
			}
			// With no configuration or no matching assignment the result is null, and callers then
			// create files with a null category.
			return default;
		}
	}
}
