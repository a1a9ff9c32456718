/*
 * Backs a checklist item whose answer is a set of attached files. LoadAsync builds attachment view
 * models from the files that the checklist storage holds for this item, and the user adds more
 * through camera, gallery, document picker or scanner. SaveAsync writes every attachment's file
 * back to the storage. Attachments added in this session are also tracked in NewAttachments so
 * ClearTempFilesAsync can remove just those files. Removals from Attachments go through
 * OnAttachmentsCollectionChanged, which deletes the stored file and disposes the view model, and
 * HandleRestrictions recomputes the minimum-count error flag and whether adding is allowed after
 * loads, picks, removals and checks.
 */
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
	public class ChecklistItemDocumentViewModel : ChecklistItemViewModel, IChecklistItemDocumentViewModel, IAttachmentAwareViewModel
	{
		private bool showErrorMessage;

		private string errorText;

		private bool isAddAttachmentEnabled = true;

		public SmartObservableCollection<IAttachmentViewModel> Attachments { get; } = new SmartObservableCollection<IAttachmentViewModel>();

		/// <summary>
		/// The attachments added during this session through AddAttachment, a subset of
		/// Attachments; an entry is dropped when it leaves Attachments and the list is emptied
		/// after temp cleanup.
		/// </summary>
		private List<IAttachmentViewModel> NewAttachments { get; } = new List<IAttachmentViewModel>();

		/// <summary>
		/// Filled once in the constructor; each entry pairs a caption with a visibility test on the
		/// item's AttachmentKinds and the command to run.
		/// </summary>
		private List<ActionSheetItem<IChecklist>> ActionSheetItems { get; } = new List<ActionSheetItem<IChecklist>>();

		public ChecklistItemDocumentViewModel(IViewModelContext viewModelContext)
			: base(viewModelContext)
		{
			AttachDocumentCommand = new CustomCommand(ExecuteAttachDocumentCommandAsync);
			TakePictureCommand = new CustomCommand(ExecuteTakePictureCommandAsync);
			PickPictureCommand = new CustomCommand(ExecutePickPictureCommandAsync);
			PickDocumentCommand = new CustomCommand(ExecutePickDocumentCommandAsync);
			ScanDocumentCommand = new CustomCommand(ExecuteScanDocumentCommandAsync);

			// Must follow the command assignments, because each entry captures a command's Execute
			// method and building that delegate from a null command would throw.
			BuildAttachPictureActionSheetItems();

			// Undone by UnSubscribeAttachmentsEvents in Dispose.
			this.SubscribeAttachmentsEvents();
		}

		public string ItemKey { get; private set; }

		public string ErrorText
		{
			get
			{
				return errorText;
			}
			set
			{
				this.SetValue(ref errorText, value, "ErrorText");
			}
		}

		public bool IsAddAttachmentEnabled
		{
			get
			{
				return isAddAttachmentEnabled;
			}
			set
			{
				this.SetValue(ref isAddAttachmentEnabled, value, "IsAddAttachmentEnabled");
			}
		}

		public bool ShowErrorMessage
		{
			get
			{
				return showErrorMessage;
			}
			set
			{
				SetValue(ref showErrorMessage, value, "ShowErrorMessage");
			}
		}

		public ICustomCommand AttachDocumentCommand { get; }

		private ICustomCommand TakePictureCommand { get; }

		private ICustomCommand PickPictureCommand { get; }

		private ICustomCommand PickDocumentCommand { get; }

		private ICustomCommand ScanDocumentCommand { get; }

		public override async Task LoadAsync()
		{
			// ItemKey names this item's file collection in storage; with no checklist view model
			// or storage it is null, and so is dataContainer.
			ItemKey = ChecklistViewModel?.ChecklistStorage?.GetItemKey(ChecklistItem);
			// Each stored file becomes a boxed tuple of file, storage and item, the input shape
			// the view model factory receives alongside the current Attachments.
			IEnumerable<object> dataContainer = ChecklistViewModel?.ChecklistStorage?.GetFilesCollection(ItemKey, ignoreParents: true)
				.Select(f => (f, ChecklistViewModel?.ChecklistStorage, ChecklistItem)).Cast<object>();

			var viewModels = await ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(Attachments.Cast<IChecklistItemDocumentAttachmentViewModel>(), dataContainer, true);
			await Attachments.UpdateAsync(viewModels, false);

			HandleRestrictions();

			// With MinAmount 3 the text is "3 " followed by the plural message; with MinAmount 0
			// or 1 it is the singular message.
			ErrorText = ChecklistItem.MinAmount > 1 ? $"{ChecklistItem.MinAmount} {Strings.ChecklistItemDocumentView_ErrorMessage_Plural}" : Strings.ChecklistItemDocumentView_ErrorMessage_Singular;
		}

		public override Task SaveAsync(bool force = false)
		{
			// Without storage there is nowhere to write, so nothing is saved.
			if (ChecklistViewModel?.ChecklistStorage == null)
			{
				return Task.CompletedTask;
			}

			// Every attachment with a file is written under ItemKey, including those that were
			// loaded from storage, not only new ones.
			if (IsDirty || force)
			{
				IEnumerable<IFile> files = Attachments
					.Select(attachment => attachment.File)
					.Where(file => file != null);

				foreach (IFile file in files)
				{
					ChecklistViewModel.ChecklistStorage.AddFileToCollection(ItemKey, file);
				}
			}

			return Task.CompletedTask;
		}

		public override Task ClearTempFilesAsync()
		{
			// Runs off the UI thread; only when dirty, it removes the files of attachments added
			// this session and forgets them, leaving attachments loaded from storage alone.
			return DeviceEx.InvokeInBackgroundAsync(() =>
			{
				if (IsDirty)
				{
					IEnumerable<IFile> files = NewAttachments
						.Select(attachment => attachment.File)
						.Where(file => file != null);

					foreach (IFile file in files)
					{
						ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(file);
					}

					NewAttachments.Clear();
				}
			});
		}

		public override async Task ClearAsync()
		{
			// ClearSavedFiles removes the files of all current attachments and empties
			// Attachments; temp cleanup then handles the session's additions.
			await ClearSavedFiles();
			await ClearTempFilesAsync();
		}

		public async Task AttachFileAsync(ICrossMediaFile mediaFile)
		{
			if (mediaFile == null)
			{
				return;
			}

			// The media file is disposed once the attachment has been created, even if creation
			// throws.
			using (mediaFile)
			{
				var attachment = await ViewModelContext.AttachmentsFactory.CreateChecklistItemAttachmentAsync(
					ChecklistViewModel.ChecklistStorage,
					ChecklistItem,
					mediaFile);

				// A null result from the factory is ignored by AddAttachment.
				AddAttachment(attachment);
			}
		}

		public void OnAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// When OldItems is null the loop below has nothing to process.
			IEnumerable<IAttachmentViewModel> oldItems = e.OldItems?.Cast<IAttachmentViewModel>() ?? Enumerable.Empty<IAttachmentViewModel>();

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					{
						// Each removed or replaced view model has its file deleted from storage
						// under ItemKey, leaves NewAttachments, is disposed, and the restrictions
						// are refreshed.
						foreach (IAttachmentViewModel attachment in oldItems)
						{
							ChecklistViewModel?.ChecklistStorage?.DeleteFileAsync(ItemKey, attachment.File);

							NewAttachments.Remove(attachment);
							attachment.Dispose();

							HandleRestrictions();
						}
						break;
					}
			}

			// Raised for every action, adds included, so bindings re-read the collection.
			OnPropertyChanged(nameof(Attachments));

			this.RefreshAttachmentsEvents(sender, e);
		}

		public void OnAttachmentChanged(object sender, ValueEventArgs<IFile> args)
		{
			// A change to any attachment's file is surfaced as a change of Attachments.
			OnPropertyChanged(nameof(Attachments));
		}

		protected override bool CheckInternal(bool rationale)
		{
			HandleRestrictions();

			// Only mandatory items can fail: too few attachments, or too many when MaxAmount is
			// nonzero. With MinAmount 2 and MaxAmount 0, one attachment fails and five pass. With
			// a null ChecklistItem the lifted comparisons are false and there is no error.
			bool hasErrors = IsMandatory && (Attachments.Count < ChecklistItem?.MinAmount || (ChecklistItem?.MaxAmount != 0 && Attachments.Count > ChecklistItem?.MaxAmount));

			// HasErrors changes only once the item has been edited, so an untouched item shows no
			// error while the return value still reports validity.
			if (IsDirty)
			{
				HasErrors = hasErrors;
			}

			return !hasErrors;
		}

		protected override void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			if (disposing)
			{
				// Unsubscribing first keeps the clears below from being handled as removals, which
				// would delete stored files.
				this.UnSubscribeAttachmentsEvents();

				Attachments.Clear();

				NewAttachments.Clear();

				ActionSheetItems.Clear();
			}

			base.Dispose(disposing);
		}

		protected override bool IsPropertyStorable(string propertyName)
		{
			// Attachments is the only property treated as storable.
			return propertyName == nameof(Attachments);
		}

		private async Task ClearSavedFiles()
		{
			// Removal requests run on a background thread; Attachments is cleared afterwards, on
			// the caller's context.
			await DeviceEx.InvokeInBackgroundAsync(() =>
			{
				IEnumerable<IFile> files = Attachments
					.Select(attachment => attachment.File)
					.Where(file => file != null);

				foreach (IFile file in files)
				{
					ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(file);
				}
			});

			Attachments.Clear();
		}

		private void BuildAttachPictureActionSheetItems()
		{
			// An entry is visible when AttachmentKinds is None, meaning every source is allowed,
			// or contains its flag; TakePicture together with ScanDocument shows only Camera and
			// Scan.
			ActionSheetItems?.Add(new ActionSheetItem<IChecklist>(Strings.Functions_Camera, s => ChecklistItem.AttachmentKinds == CheckListItemAttachmentKinds.None || (ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.TakePicture) > 0, TakePictureCommand.Execute));
			ActionSheetItems?.Add(new ActionSheetItem<IChecklist>(Strings.Functions_Gallery, s => ChecklistItem.AttachmentKinds == CheckListItemAttachmentKinds.None || (ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.PickPicture) > 0, PickPictureCommand.Execute));
			ActionSheetItems?.Add(new ActionSheetItem<IChecklist>(Strings.Functions_Document, s => ChecklistItem.AttachmentKinds == CheckListItemAttachmentKinds.None || (ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.PickDocument) > 0, PickDocumentCommand.Execute));
			ActionSheetItems?.Add(new ActionSheetItem<IChecklist>(Strings.Functions_Scan_Document, s => ChecklistItem.AttachmentKinds == CheckListItemAttachmentKinds.None || (ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.ScanDocument) > 0, ScanDocumentCommand.Execute));
		}

		private async Task ExecuteAttachDocumentCommandAsync()
		{
			IChecklistViewModel currentChecklistViewModel = ChecklistViewModel;

			if (currentChecklistViewModel != null)
			{
				List<ActionSheetItem<IChecklist>> actionSheetItems = ActionSheetItems?.Where(a => a.IsVisible(currentChecklistViewModel.Checklist)).ToList() ?? new List<ActionSheetItem<IChecklist>>();

				// Two or more visible entries open a choice dialog and a null choice runs nothing;
				// exactly one runs directly; none does nothing.
				if (actionSheetItems.Count > 1)
				{
					ActionSheetItem<IChecklist> actionSheetItem = await ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Functions_Checklist, actionSheetItems, true, a => a.Caption);
					actionSheetItem?.Action(currentChecklistViewModel.Checklist);
				}
				else
				{
					actionSheetItems.FirstOrDefault()?.Action(currentChecklistViewModel.Checklist);
				}
			}
		}

		private async Task ExecuteTakePictureCommandAsync()
		{
			// Pictures use the medium quality profile; a null result attaches nothing.
			using (ICrossMediaFile mediaFile = await ViewModelContext.AttachmentsFactory.TakePictureAsync(ViewModelContext.AttachmentsFactory.MediumQualityProfile))
			{
				if (mediaFile != null)
				{
					await AttachFileAsync(mediaFile);
				}
			}

			HandleRestrictions();
		}

		private async Task ExecutePickPictureCommandAsync()
		{
			IEnumerable<ICrossMediaFile> pictures = await ViewModelContext.AttachmentsFactory.PickGalleryPicturesAsync(ViewModelContext.AttachmentsFactory.MediumQualityProfile);
			// The gallery can return several pictures, so they are capped at MaxAmount.
			await AttachUpToMaximumAsync(pictures);

			HandleRestrictions();
		}

		private async Task ExecutePickDocumentCommandAsync()
		{
			IEnumerable<ICrossMediaFile> files = await ViewModelContext.AttachmentsFactory.PickDocumentsAsync();
			await AttachUpToMaximumAsync(files);

			HandleRestrictions();
		}

		/// <summary>
		/// Attaches the picked files while a nonzero MaxAmount allows; the rest are disposed. The count
		/// is kept here because Attachments grows on the main thread after each attach returns.
		/// </summary>
		private async Task AttachUpToMaximumAsync(IEnumerable<ICrossMediaFile> mediaFiles)
		{
			int attachedCount = Attachments.Count;
			foreach (ICrossMediaFile mediaFile in mediaFiles)
			{
				// With MaxAmount 3, two attachments and four picks, one is attached and the other
				// three are disposed; MaxAmount 0 means no limit.
				if (ChecklistItem?.MaxAmount > 0 && attachedCount >= ChecklistItem.MaxAmount)
				{
					mediaFile?.Dispose();
					continue;
				}

				await AttachFileAsync(mediaFile);
				attachedCount++;
			}
		}

		private async Task ExecuteScanDocumentCommandAsync()
		{
			using (IDocumentScanning scanning = await ViewModelContext.AttachmentsFactory.ScanDocumentAsync())
			{
				if (scanning != null)
				{
					// The scan is attached only when the scanning page returns true.
					if (await ViewModelContext.NavigationService.ShowDocumentScanningPageAsync(scanning))
					{
						using (ICrossMediaFile mediaFile = await scanning.GetFileAsync())
						{
							await AttachFileAsync(mediaFile);
						}
					}
				}
			}

			HandleRestrictions();
		}

		private void AddAttachment(IChecklistItemDocumentAttachmentViewModel attachment)
		{
			if (attachment != null)
			{
				// The add is queued to the main thread and not awaited, and both lists are updated
				// together so NewAttachments stays a subset of Attachments.
				DeviceEx.InvokeOnMainThreadAsync(() =>
				{
					Attachments.Add(attachment);
					NewAttachments.Add(attachment);
				});
			}
		}

		private bool CheckMaximumAmountOfAttachments()
		{
			var checkListItem = ChecklistItem;
			if (checkListItem == null)
			{
				return false;
			}

			// MaxAmount 0 means no limit; with MaxAmount 3 and three attachments this returns
			// false and adding is disabled.
			return checkListItem.MaxAmount == 0 || Attachments.Count < checkListItem.MaxAmount;
		}

		private void HandleRestrictions()
		{
			var checkListItem = ChecklistItem;
			if (checkListItem == null)
			{
				return;
			}

			if (IsMandatory)
			{
				// Only mandatory items update the error flag; for optional items it keeps its
				// previous value.
				ShowErrorMessage = Attachments.Count < checkListItem.MinAmount;
			}

			IsAddAttachmentEnabled = CheckMaximumAmountOfAttachments();
		}
	}
}
