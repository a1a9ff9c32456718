/*
 * Backs a chat-style message screen: it loads stored messages into Messages, marks received ones
 * as read, and builds outgoing messages from text, picked or captured files and voice recordings.
 * Each user action runs through a command created in the constructor, and tables registered there
 * tie the send-mode flags and can-execute states to MessageText, IsRecordingAudio,
 * AudioRecordingOnLock and MessageTemplates. Recording state is spread over IsRecordingAudio,
 * AudioRecordingOnTouch, AudioRecordingOnLock and IsReadyToTypeMessage, which start, lock, cancel
 * and send set together. Attachments enter AttachmentsToSend through AttachFileAsync or the audio
 * path, and the collection-changed handler disposes removed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

public partial class MessageListViewModel : ConnectionAwareViewModel, IMessageListViewModel, IViewModelBase, INotifyPropertyChanged, IPageHeader, IScreenVisibilityAware, IDisposable
{
	/// <summary>
	/// The four choices offered by the attach dialog, filled once by BuildAddAttachmentSheetItems;
	/// each item's action runs one of the internal capture commands.
	/// </summary>
	private readonly List<ActionSheetItem<IMessageListViewModel>> addAttachmentSheetItems;

	private bool isRefreshing;

	private string messageText;

	private bool isRecordingAudio;

	/// <summary>
	/// True while a recording started by touch has not been locked; locking clears it.
	/// </summary>
	private bool audioRecordingOnTouch;

	private bool audioRecordingOnLock;

	/// <summary>
	/// UpdateMessagesListAsync only ORs into this flag, so nothing in this class clears a pending
	/// request.
	/// </summary>
	private bool scrollToLastMessageRequested;

	// Nothing is being recorded at first, so typing and attaching are open.
	private bool isReadyToTypeMessage = true;

	private IList<string> messageTemplates;

	public MessageListViewModel(IViewModelContext viewModelContext)
		: base(viewModelContext)
	{
		Title = Strings.Menu_Messages;
		// The message field grows up to five lines before it scrolls.
		MaxLines = 5;
		// Must exist before BuildAddAttachmentSheetItems fills it at the end of the constructor.
		addAttachmentSheetItems = new List<ActionSheetItem<IMessageListViewModel>>();
		Messages = new SmartObservableCollection<IMessageViewModel>();
		AttachmentsToSend = new SmartObservableCollection<IAttachmentViewModel>();
		// Unhooked again in Dispose.
		AttachmentsToSend.CollectionChanged += OnAttachmentsToSendCollectionChanged;

		// The commands are created before the tables below because those tables take
		// ChangeCanExecute from them, and a method group on a null command would throw.
		RefreshCommand = new CustomCommand(ExecuteRefreshCommandAsync);
		SendMessageCommand = new CustomCommand(ExecuteSendMessageCommandAsync);
		SelectAttachmentCommand = new CustomCommand(ExecuteSelectAttachmentCommandAsync);
		SelectTemplateCommand = new CustomCommand(ExecuteSelectTemplateCommandAsync, CanExecuteSelectTemplateCommand);
		StartRecordingAudioCommand = new CustomCommand(ExecuteStartRecordingAudioCommandAsync, CanExecuteStartRecordingAudioCommand);
		CancelRecordingAudioCommand = new CustomCommand(ExecuteCancelRecordingAudioCommand, CanExecuteCancelRecordingAudioCommand);
		LockRecordingAudioCommand = new CustomCommand(ExecuteLockRecordingAudioCommand, CanExecuteLockRecordingAudioCommand);
		FocusCommand = new CustomCommand<bool>(ExecuteFocusCommand);
		TakePhotoCommand = new CustomCommand(ExecuteTakePhotoCommandAsync);
		SelectPhotoFromLibraryCommand = new CustomCommand(ExecuteSelectPhotoFromLibraryCommandAsync);
		ScanDocumentCommand = new CustomCommand(ExecuteScanDocumentCommandAsync);
		SelectDocumentFromDeviceCommand = new CustomCommand(ExecuteSelectDocumentFromDeviceCommandAsync);

		// The send modes and the can-execute checks follow the text, the recording and the templates.
		PropertyChangedUpstreamDownStream.Add(nameof(MessageText), new List<string> { nameof(SendTextMessageEnabled), nameof(SendAudioMessageEnabled) });
		PropertyChangedUpstreamDownStream.Add(nameof(AudioRecordingOnLock), new List<string> { nameof(SendTextMessageEnabled), nameof(SendAudioMessageEnabled) });
		PropertyChangedFunctions.Add(nameof(MessageText), new List<Action> { StartRecordingAudioCommand.ChangeCanExecute });
		PropertyChangedFunctions.Add(nameof(IsRecordingAudio), new List<Action> { CancelRecordingAudioCommand.ChangeCanExecute, LockRecordingAudioCommand.ChangeCanExecute });
		PropertyChangedFunctions.Add(nameof(MessageTemplates), new List<Action> { SelectTemplateCommand.ChangeCanExecute });

		Init();
		// Runs last because the sheet items capture the Execute methods of the capture commands
		// set above.
		BuildAddAttachmentSheetItems();
	}

	public bool IsRefreshing
	{
		get
		{
			return isRefreshing;
		}
		set
		{
			SetValue(ref isRefreshing, value, "IsRefreshing");
		}
	}

	public SmartObservableCollection<IMessageViewModel> Messages { get; }

	public SmartObservableCollection<IAttachmentViewModel> AttachmentsToSend { get; }

	public ICustomCommand RefreshCommand { get; }

	public ICustomCommand SendMessageCommand { get; }

	public ICustomCommand SelectAttachmentCommand { get; }

	public ICustomCommand SelectTemplateCommand { get; }

	public ICustomCommand StartRecordingAudioCommand { get; }

	public ICustomCommand CancelRecordingAudioCommand { get; }

	public ICustomCommand LockRecordingAudioCommand { get; }

	public ICustomCommand FocusCommand { get; }

	public int MaxLines { get; }

	public string MessageText
	{
		get
		{
			return messageText;
		}
		set
		{
			SetValue(ref messageText, value, "MessageText");
		}
	}

	/// <summary>
	/// True when there is non-blank text, or when a recording is locked. Together with
	/// SendAudioMessageEnabled exactly one of the two is true in every state.
	/// </summary>
	public bool SendTextMessageEnabled
	{
		get
		{
			if (!string.IsNullOrWhiteSpace(MessageText))
			{
				return true;
			}
			return AudioRecordingOnLock;
		}
	}

	/// <summary>
	/// True only when the text is blank and no locked recording exists. For example, blank text
	/// with a locked recording gives false here and true for text sending.
	/// </summary>
	public bool SendAudioMessageEnabled
	{
		get
		{
			if (string.IsNullOrWhiteSpace(MessageText))
			{
				return !AudioRecordingOnLock;
			}
			return false;
		}
	}

	public bool IsRecordingAudio
	{
		get
		{
			return isRecordingAudio;
		}
		set
		{
			SetValue(ref isRecordingAudio, value, "IsRecordingAudio");
		}
	}

	public bool AudioRecordingOnTouch
	{
		get
		{
			return audioRecordingOnTouch;
		}
		set
		{
			SetValue(ref audioRecordingOnTouch, value, "AudioRecordingOnTouch");
		}
	}

	/// <summary>
	/// Set to false while audio is recorded and back to true when the recording is cancelled or
	/// turned into an attachment.
	/// </summary>
	public bool IsReadyToTypeMessage
	{
		get
		{
			return isReadyToTypeMessage;
		}
		set
		{
			SetValue(ref isReadyToTypeMessage, value, "IsReadyToTypeMessage");
		}
	}

	public bool AudioRecordingOnLock
	{
		get
		{
			return audioRecordingOnLock;
		}
		set
		{
			SetValue(ref audioRecordingOnLock, value, "AudioRecordingOnLock");
		}
	}

	public bool ScrollToLastMessageRequested
	{
		get
		{
			return scrollToLastMessageRequested;
		}
		set
		{
			SetValue(ref scrollToLastMessageRequested, value, "ScrollToLastMessageRequested");
		}
	}

	public IList<string> MessageTemplates
	{
		get
		{
			return messageTemplates;
		}
		set
		{
			SetValue(ref messageTemplates, value, "MessageTemplates");
		}
	}

	internal ICustomCommand TakePhotoCommand { get; }

	internal ICustomCommand SelectPhotoFromLibraryCommand { get; }

	internal ICustomCommand ScanDocumentCommand { get; }

	internal ICustomCommand SelectDocumentFromDeviceCommand { get; }

	/// <summary>
	/// If a recording is running, the user chooses between cancelling it and calling
	/// ContinueAudioRecording. Because the method is async void, base.OnHide runs only after that
	/// dialog has closed.
	/// </summary>
	public override async void OnHide()
	{
		if (IsRecordingAudio)
		{
			if (await base.ViewModelContext.NavigationService.DisplayMessageAlertAsync(Strings.Dialog_CancelAudioRecording_Title, Strings.Dialog_CancelAudioRecording_Caption, Strings.CancelAudioYes, Strings.CancelAudioNo))
			{
				CancelRecordingAudioCommand.Execute(null);
			}
			else
			{
				ContinueAudioRecording();
			}
		}
		base.OnHide();
	}

	/// <summary>
	/// MessagesAsync is called without awaiting it, so this method returns before that call
	/// completes.
	/// </summary>
	public void ContinueAudioRecording()
	{
		base.ViewModelContext.NavigationService.MessagesAsync();
	}

	/// <summary>
	/// A null file is ignored. The file is disposed when the using block ends, whether or not a
	/// view model was made. The add, and the CollectionChanged handler it triggers, run on the main
	/// thread.
	/// </summary>
	public async Task AttachFileAsync(ICrossMediaFile mediaFile)
	{
		if (mediaFile == null)
		{
			return;
		}
		using (mediaFile)
		{
			IAttachmentViewModel attachmentViewModel = await base.ViewModelContext.AttachmentsFactory.CreateMessageAttachmentAsync(mediaFile);
			if (attachmentViewModel != null)
			{
				await DeviceEx.InvokeOnMainThreadAsync(delegate
				{
					AttachmentsToSend.Add(attachmentViewModel);
					return;
				});
			}
		}
	}

	/// <summary>
	/// The IsDisposed check makes repeated calls do nothing. The handler is unhooked only on an
	/// explicit dispose.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (!base.IsDisposed)
		{
			if (disposing)
			{
				AttachmentsToSend.CollectionChanged -= OnAttachmentsToSendCollectionChanged;
			}
			base.Dispose(disposing);
		}
	}

	protected override async Task RefreshViewModelAsync()
	{
		// Templates become null when the repository has no configuration, which disables
		// SelectTemplateCommand.
		MessageTemplates = base.ViewModelContext.DataRepository.Configuration?.MessageTemplates;
		await UpdateMessagesListAsync();
	}

	private void Init()
	{
		// When the app goes to sleep, an active recording is cancelled.
		base.ViewModelContext.MessageBus.Subscribe(this, "ApplicationOnSleep", CancelAudioRecording);
	}

	/// <summary>
	/// For Remove, Replace and Reset, disposes each item in OldItems. When OldItems is null the
	/// loop runs over an empty sequence. It then calls UpdatePlaceHolder with focus false, so
	/// adding a file while the text is blank fills in the attachment placeholder text.
	/// </summary>
	private void OnAttachmentsToSendCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		IEnumerable<IAttachmentViewModel> source = e.OldItems?.Cast<IAttachmentViewModel>() ?? Enumerable.Empty<IAttachmentViewModel>();
		NotifyCollectionChangedAction action = e.Action;
		if (action == NotifyCollectionChangedAction.Remove || action == NotifyCollectionChangedAction.Replace || action == NotifyCollectionChangedAction.Reset)
		{
			foreach (IAttachmentViewModel item in source)
			{
				item.Dispose();
			}
		}
		FocusCommand.Execute(false);
		OnPropertyChanged("AttachmentsToSend");
	}

	private async Task UpdateMessagesListAsync()
	{
		// Records sharing a Guid are collapsed to the first one. For example, Guids A, A, B give
		// two entries.
		List<IMessage> list = (from g in base.ViewModelContext.MessageDataRepository.AccessMessageData()
			group g by g.Guid into g
			select g.First()).ToList();
		// Compared before Messages is updated, so the scroll is requested only when the number of
		// messages changes.
		bool changed = list.Count != Messages.Count;
		await Messages.UpdateAsync(await base.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(Messages, list));
		// Waits half a second before marking messages as read.
		await Task.Delay(500);
		await MarkMessagesAsReadAsync();
		ScrollToLastMessageRequested |= changed;
		// Stays refreshing for as long as the configuration provider has no configuration.
		IsRefreshing = base.ViewModelContext.ConfigurationProvider.Configuration == null;
	}

	/// <summary>
	/// Received messages that arrived on the device count as read once the list shows them.
	/// </summary>
	public async Task MarkMessagesAsReadAsync()
	{
		// Null view models and view models without a message are skipped, as are messages sent
		// from the vehicle. The repository is called only when at least one message is left.
		List<IMessage> unread = Messages.Select(m => m?.Message).Where(m => m != null && !m.FromVehicle && m.Status == InTouchService.Contracts.MessageStatus.Arrived).ToList();
		if (unread.Count > 0)
		{
			await base.ViewModelContext.MessageDataRepository.MessagesReadAsync(unread);
		}
	}

	private void BuildAddAttachmentSheetItems()
	{
		addAttachmentSheetItems.Add(new ActionSheetItem<IMessageListViewModel>(Strings.MessageList_ActionSheetItemCamera, (IMessageListViewModel s) => true, TakePhotoCommand.Execute));
		addAttachmentSheetItems.Add(new ActionSheetItem<IMessageListViewModel>(Strings.MessageList_ActionSheetItemPhotolibrary, (IMessageListViewModel s) => true, SelectPhotoFromLibraryCommand.Execute));
		addAttachmentSheetItems.Add(new ActionSheetItem<IMessageListViewModel>(Strings.MessageList_Scan_Document, (IMessageListViewModel s) => true, ScanDocumentCommand.Execute));
		addAttachmentSheetItems.Add(new ActionSheetItem<IMessageListViewModel>(Strings.MessageList_ActionSheetItemDocumentFromDevice, (IMessageListViewModel s) => true, SelectDocumentFromDeviceCommand.Execute));
	}

	/// <summary>
	/// Clears the recording flags and stops the recorder before the recorded file is read, then
	/// wraps the file as an attachment. AudioRecordingOnTouch is reset even when no attachment view
	/// model is created.
	/// </summary>
	private async Task MakeAttachmentFromAudioRecord()
	{
		IsRecordingAudio = false;
		AudioRecordingOnLock = false;
		IsReadyToTypeMessage = true;
		base.ViewModelContext.AudioRecorder.StopRecording();
		// Writing the field raises no change notification and runs no dependency actions.
		// ExecuteSendMessageCommandAsync then reads this text as the message body.
		messageText = Strings.MessageList_VoiceAttachmentText;
		using (ICrossMediaFile mediaFile = base.ViewModelContext.AttachmentsFactory.CreateTempFile(base.ViewModelContext.AudioRecorder.AudioFilePath, 0L))
		{
			IAttachmentViewModel attachmentViewModel = await base.ViewModelContext.AttachmentsFactory.CreateMessageAttachmentAsync(mediaFile);
			if (attachmentViewModel != null)
			{
				AttachmentsToSend.Add(attachmentViewModel);
			}
			AudioRecordingOnTouch = false;
		}
	}

	private Task ExecuteRefreshCommandAsync()
	{
		// The refresh runs off the calling thread.
		return DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
	}

	private async Task ExecuteStartRecordingAudioCommandAsync()
	{
		// Asks for microphone access and passes a dialog callback to the permission check.
		// Recording and the flag changes happen only if access is granted.
		if (await Permissions.IsMicrophonePermissionGrantedAsync(request: true, () => base.ViewModelContext.NavigationService.DisplayMessageAlertAsync(Strings.Notification_Permission_Title, Strings.Notification_Permission_Microphone, Strings.Alert_Settings, Strings.Dialog_Ok)))
		{
			base.ViewModelContext.AudioRecorder.StartRecording();
			IsRecordingAudio = true;
			IsReadyToTypeMessage = false;
			AudioRecordingOnTouch = true;
		}
	}

	/// <summary>
	/// Recording goes on; only the mode changes. Setting AudioRecordingOnLock makes
	/// SendTextMessageEnabled true.
	/// </summary>
	private void ExecuteLockRecordingAudioCommand()
	{
		AudioRecordingOnLock = true;
		AudioRecordingOnTouch = false;
	}

	/// <summary>
	/// Resets all four recording flags and stops the recorder without making an attachment.
	/// </summary>
	private void ExecuteCancelRecordingAudioCommand()
	{
		IsRecordingAudio = false;
		IsReadyToTypeMessage = true;
		AudioRecordingOnTouch = false;
		AudioRecordingOnLock = false;
		base.ViewModelContext.AudioRecorder.StopRecording();
	}

	/// <summary>
	/// An active recording is first turned into an attachment, with the voice text as the body.
	/// After the repository call, the attachments are cleared, which raises the collection-changed
	/// handler, and the text is emptied.
	/// </summary>
	private async Task ExecuteSendMessageCommandAsync()
	{
		if (IsRecordingAudio)
		{
			await MakeAttachmentFromAudioRecord();
		}
		await base.ViewModelContext.MessageDataRepository.CreateNewMessageAsync(MessageText, AttachmentsToSend?.Select((IAttachmentViewModel a) => a.File).ToList());
		AttachmentsToSend?.Clear();
		MessageText = string.Empty;
	}

	/// <summary>
	/// Without templates the method only logs. The chosen template is appended to the current text,
	/// so "Hello " plus "On my way" gives "Hello On my way". A blank result is ignored.
	/// </summary>
	private async Task ExecuteSelectTemplateCommandAsync()
	{
		IList<string> list = MessageTemplates;
		if (list == null || list.Count <= 0)
		{
			Log.Debug("There are no message templates defined.");
			return;
		}
		string text = await base.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.TemplatesList_Header, list);
		if (!string.IsNullOrWhiteSpace(text))
		{
			MessageText += text;
		}
	}

	/// <summary>
	/// The chosen item's action is invoked with this view model; a null result, such as a cancel,
	/// does nothing.
	/// </summary>
	private async Task ExecuteSelectAttachmentCommandAsync()
	{
		(await base.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.MessageList_ActionSheetTitleAttachment, addAttachmentSheetItems, showCancelButton: true, (ActionSheetItem<IMessageListViewModel> q) => q.Caption))?.Action.Invoke(this);
	}

	/// <summary>
	/// The picked files are attached one after another, in the order they are returned.
	/// </summary>
	private async Task ExecuteSelectPhotoFromLibraryCommandAsync()
	{
		IEnumerable<ICrossMediaFile> enumerable = await base.ViewModelContext.AttachmentsFactory.PickGalleryPicturesAsync(base.ViewModelContext.AttachmentsFactory.MediumQualityProfile);
		foreach (ICrossMediaFile item in enumerable)
		{
			await AttachFileAsync(item);
		}
	}

	private async Task ExecuteSelectDocumentFromDeviceCommandAsync()
	{
		IEnumerable<ICrossMediaFile> enumerable = await base.ViewModelContext.AttachmentsFactory.PickDocumentsAsync();
		foreach (ICrossMediaFile item in enumerable)
		{
			await AttachFileAsync(item);
		}
	}

	private async Task ExecuteTakePhotoCommandAsync()
	{
		ICrossMediaFile mediaFile = await base.ViewModelContext.AttachmentsFactory.TakePictureAsync(base.ViewModelContext.AttachmentsFactory.MediumQualityProfile);
		await AttachFileAsync(mediaFile);
	}

	/// <summary>
	/// The scanning object is disposed when the method ends. A file is attached only when the scan
	/// page returns true.
	/// </summary>
	private async Task ExecuteScanDocumentCommandAsync()
	{
		using IDocumentScanning scanning = await base.ViewModelContext.AttachmentsFactory.ScanDocumentAsync();
		if (scanning != null && await base.ViewModelContext.NavigationService.ShowDocumentScanningPageAsync(scanning))
		{
			ICrossMediaFile mediaFile = await scanning.GetFileAsync();
			await AttachFileAsync(mediaFile);
		}
	}

	private void ExecuteFocusCommand(bool focus)
	{
		UpdatePlaceHolder(focus);
	}

	/// <summary>
	/// On focus, the placeholder text is cleared. Otherwise, blank text is replaced with the
	/// placeholder while attachments exist; with focus true and blank text this second branch also
	/// applies.
	/// </summary>
	private void UpdatePlaceHolder(bool focus)
	{
		string messageText = MessageText;
		bool flag = string.IsNullOrWhiteSpace(messageText);
		bool flag2 = !flag && messageText == Strings.MessageList_AttachmentMessageText;
		if (focus && flag2)
		{
			MessageText = string.Empty;
		}
		else if (AttachmentsToSend.Any() && flag)
		{
			MessageText = Strings.MessageList_AttachmentMessageText;
		}
	}

	/// <summary>
	/// Does nothing unless a recording is running.
	/// </summary>
	private void CancelAudioRecording()
	{
		if (IsRecordingAudio)
		{
			CancelRecordingAudioCommand?.Execute(null);
		}
	}

	private bool CanExecuteSelectTemplateCommand()
	{
		return MessageTemplates?.Any() ?? false;
	}

	/// <summary>
	/// Recording may start only while the text is blank.
	/// </summary>
	private bool CanExecuteStartRecordingAudioCommand()
	{
		return string.IsNullOrWhiteSpace(MessageText);
	}

	/// <summary>
	/// Cancelling and locking both need an active recording.
	/// </summary>
	private bool CanExecuteCancelRecordingAudioCommand()
	{
		return IsRecordingAudio;
	}

	private bool CanExecuteLockRecordingAudioCommand()
	{
		return IsRecordingAudio;
	}
}
