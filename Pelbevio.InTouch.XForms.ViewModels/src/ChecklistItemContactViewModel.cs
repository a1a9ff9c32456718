/*
 * Backs a checklist step where the user records one or more contacts, typed in by hand, filled
 * from scanned vCard text, or shown as a business-card picture attached to each contact. The
 * Contact* properties read and write Leads.Current, and commands that move or add contacts
 * re-announce Leads so every bound field refreshes. LoadAsync reads the item key, then a JSON
 * contact list stored under the step number, then the stored attachment files. SaveAsync writes
 * files and JSON back. NewAttachments tracks pictures added since the last save so
 * ClearTempFilesAsync can delete them when an edit session is discarded, while collection-change
 * handling deletes stored files of removed attachments.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.VcfParser;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Implements the attachment-aware contract so the public handlers OnAttachmentChanged and
    /// OnAttachmentsCollectionChanged can react to changes in Attachments.
    /// </summary>
    public class ChecklistItemContactViewModel : ChecklistItemViewModel, IChecklistItemContactViewModel, IAttachmentAwareViewModel
    {
        /// <summary>
        /// Starts as an empty Leads so the contact getters have an instance before LoadAsync
        /// assigns the loaded one.
        /// </summary>
        private Leads leads = new Leads();

        /// <summary>
        /// Manual entry is the default mode; LoadAsync switches to the business-card mode when
        /// attachments already exist.
        /// </summary>
        private bool isManualInputActive = true;

        public SmartObservableCollection<IAttachmentViewModel> Attachments { get; } = new SmartObservableCollection<IAttachmentViewModel>();

        private List<ActionSheetItem<IChecklist>> AttachPictureActionSheetItems { get; } = new List<ActionSheetItem<IChecklist>>();

        private List<ActionSheetItem<IChecklist>> ContactActionSheetItems { get; } = new List<ActionSheetItem<IChecklist>>();
        /// <summary>
        /// Attachments added by AddAttachment since the last SaveAsync; entries leave it on save,
        /// on removal from Attachments, or in ClearTempFilesAsync.
        /// </summary>
        private List<IAttachmentViewModel> NewAttachments { get; } = new List<IAttachmentViewModel>();

        public ChecklistItemContactViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            SelectInputMethodCommand = new CustomCommand(this.ExecuteSelectInputMethodCommand);
            // Prev, Next and Add change the existing Leads in place, so SetValue never fires;
            // Leads is raised by hand, and the dependency list registered below carries that to
            // each Contact* field.
            PrevContactCommand = new CustomCommand(() => { this.Leads.Prev(); OnPropertyChanged(nameof(this.Leads)); });
            NextContactCommand = new CustomCommand(() => { this.Leads.Next(); OnPropertyChanged(nameof(this.Leads)); });
            AddContactCommand = new CustomCommand(() => { this.Leads.AddContact(); OnPropertyChanged(nameof(this.Leads)); });
            AttachDocumentCommand = new CustomCommand(this.ExecuteAttachDocumentCommandAsync);
            TakePictureCommand = new CustomCommand(this.ExecuteTakePictureCommandAsync);
            PickPictureCommand = new CustomCommand(this.ExecutePickPictureCommandAsync);
            ScanCommand = new CustomCommand(this.ScanAsync);
            DeleteCommand = new CustomCommand(this.ExecuteDeleteCommandAsync);
            ToggleContactFunctionsCommand = new CustomCommand(this.ExecuteToggleContactFunctionsCommandAsync);

            // Must run after the commands are assigned: the items capture
            // TakePictureCommand.Execute and the other commands as method groups, which reads each
            // command at build time and would throw on null.
            this.BuildAttachPictureActionSheetItems();
            this.BuildContactActionSheetItems();

            // Links Leads to every field of the current contact, including ContactAttachment, so
            // switching, adding or replacing contacts refreshes the whole form with one
            // notification.
            this.PropertyChangedUpstreamDownStream.Add(nameof(this.Leads), new List<string>
            {
                nameof(this.ContactCompanyName),
                nameof(this.ContactName),
                nameof(this.ContactPosition),
                nameof(this.ContactStreet),
                nameof(this.ContactCountry),
                nameof(this.ContactCity),
                nameof(this.ContactZipCode),
                nameof(this.ContactPhoneNumber),
                nameof(this.ContactMobilePhoneNumber),
                nameof(this.ContactEmail),
                nameof(this.ContactAttachment),
            });
        }

        /// <summary>
        /// Each Contact* setter compares ordinally before writing, so "abc" to "ABC" counts as a
        /// change while re-setting an equal value, or null over null, raises nothing.
        /// </summary>
        public string ContactCompanyName
        {
            get { return Leads.Current.CompanyName; }
            set
            {
                if (string.Equals(this.Leads.Current.CompanyName, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.CompanyName = value;
                    OnPropertyChanged(nameof(ContactCompanyName));
                }
            }
        }

        public string ContactName
        {
            get { return Leads.Current.Name; }
            set
            {
                if (string.Equals(this.Leads.Current.Name, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.Name = value;
                    OnPropertyChanged(nameof(ContactName));
                }
            }
        }

        public string ContactPosition
        {
            get { return Leads.Current.Position; }
            set
            {
                if (string.Equals(this.Leads.Current.Position, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.Position = value;
                    OnPropertyChanged(nameof(ContactPosition));
                }
            }
        }

        public string ContactStreet
        {
            get { return Leads.Current.Street; }
            set
            {
                if (string.Equals(this.Leads.Current.Street, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.Street = value;
                    OnPropertyChanged(nameof(ContactStreet));
                }
            }
        }

        public string ContactCountry
        {
            get { return Leads.Current.Country; }
            set
            {
                if (string.Equals(this.Leads.Current.Country, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.Country = value;
                    OnPropertyChanged(nameof(ContactCountry));
                }
            }
        }

        public string ContactCity
        {
            get { return Leads.Current.City; }
            set
            {
                if (string.Equals(this.Leads.Current.City, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.City = value;
                    OnPropertyChanged(nameof(ContactCity));
                }
            }
        }

        public string ContactZipCode
        {
            get { return Leads.Current.ZipCode; }
            set
            {
                if (string.Equals(this.Leads.Current.ZipCode, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.ZipCode = value;
                    OnPropertyChanged(nameof(ContactZipCode));
                }
            }
        }

        public string ContactPhoneNumber
        {
            get { return Leads.Current.PhoneNumber; }
            set
            {
                if (string.Equals(this.Leads.Current.PhoneNumber, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.PhoneNumber = value;
                    OnPropertyChanged(nameof(ContactPhoneNumber));
                }
            }
        }

        public string ContactMobilePhoneNumber
        {
            get { return Leads.Current.MobilePhoneNumber; }
            set
            {
                if (string.Equals(this.Leads.Current.MobilePhoneNumber, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.MobilePhoneNumber = value;
                    OnPropertyChanged(nameof(ContactMobilePhoneNumber));
                }
            }
        }


        public string ContactEmail
        {
            get { return Leads.Current.Email; }
            set
            {
                if (string.Equals(this.Leads.Current.Email, value, StringComparison.Ordinal) == false)
                {
                    this.Leads.Current.Email = value;
                    OnPropertyChanged(nameof(ContactEmail));
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by LoadAsync; other code mutates the instance and raises the
        /// notification itself.
        /// </summary>
        public Leads Leads
        {
            get { return this.leads; }
            set { this.SetValue(ref this.leads, value); }
        }

        /// <summary>
        /// Changed only by SelectInputMethodCommand and LoadAsync.
        /// </summary>
        public bool IsManualInputActive
        {
            get { return this.isManualInputActive; }
            private set { this.SetValue(ref this.isManualInputActive, value); }
        }

        /// <summary>
        /// Looks up the attachment whose FileName equals the current contact's AttachedFileName and
        /// returns an image for its file; with no match the result is null.
        /// </summary>
        public ImageSource ContactAttachment
        {
            get
            {
                var attachment = this.Attachments.FirstOrDefault(a => a.FileName == this.Leads.Current.AttachedFileName);
                return attachment?.File.FileName.GetResource();
            }
        }

        /// <summary>
        /// Key of the step's file collection in checklist storage; set in LoadAsync and used for
        /// adding, listing and deleting files.
        /// </summary>
        public string ItemKey { get; private set; }

        public ICustomCommand PrevContactCommand { get; }

        public ICustomCommand NextContactCommand { get; }

        public ICustomCommand AddContactCommand { get; }

        public ICustomCommand ShowManualInputCommand { get; }

        public ICustomCommand ShowPhotoBusinessCardCommand { get; }

        public ICustomCommand SelectInputMethodCommand { get; }

        public ICustomCommand AttachDocumentCommand { get; }

        public ICustomCommand TakePictureCommand { get; }

        public ICustomCommand PickPictureCommand { get; }

        public ICustomCommand ScanCommand { get; }

        public ICustomCommand DeleteCommand { get; }

        public ICustomCommand ToggleContactFunctionsCommand { get; }

        /// <summary>
        /// Raises a change notification for <see cref="Attachments"/> when an attachment has changed.
        /// </summary>
        public void OnAttachmentChanged(object sender, ValueEventArgs<IFile> args)
        {
            OnPropertyChanged(nameof(this.Attachments));
        }

        /// <summary>
        /// Only a (VcfParser, string) tuple is handled here; other data goes to the base alone.
        /// </summary>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);
            if (data is ValueTuple<VcfParser, string> vcfAndRawData)
            {
                // The parser writes into the current contact only, so scanning fills whichever
                // contact is on screen rather than adding a new one.
                var (vcfParser, rawData) = vcfAndRawData;
                // ReSharper disable once PossibleNullReferenceException
                vcfParser.Parse(this.Leads.Current, rawData);
                OnPropertyChanged(nameof(Leads));
            }
        }

        /// <inheritdoc />
        public override async Task LoadAsync()
        {
            // Kept apart from contact loading so a failure resolving the key is logged and
            // contacts still load.
            try
            {
                this.ItemKey = this.ChecklistViewModel?.ChecklistStorage?.GetItemKey(this.ChecklistItem);

                if (this.Attachments.Count > 0)
                {
                    // Already loaded attachments should switch default to business card
                    this.IsManualInputActive = false;
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
            }

            Leads? leads = null;

            try
            {
                // Contacts are stored as a JSON string keyed by the step number, with an empty
                // default; attachments are loaded only when such data exists.
                var rawData = this.ChecklistViewModel?.ChecklistStorage?.GetString(this.Number.ToString(), string.Empty);
                if (!string.IsNullOrWhiteSpace(rawData))
                {
                    // A JSON value of null deserializes to null, which falls back to an empty
                    // collection here.
                    var listOfContacts = JsonConvert.DeserializeObject<System.Collections.ObjectModel.Collection<Contact>>(rawData) ?? new System.Collections.ObjectModel.Collection<Contact>();
                    leads = new Leads(listOfContacts);
                    await this.LoadAttachmentsAsync();
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
            }

            // Empty storage, bad JSON or any other failure leaves a fresh Leads, so Leads is never
            // null after loading.
            if (leads == null)
            {
                leads = new Leads();
            }

            // Assigned once after both blocks, so the view sees a single change with the final
            // contact list.
            this.Leads = leads;
        }

        /// <inheritdoc />
        public override Task SaveAsync(bool force = false)
        {
            // Without unsaved changes nothing is written unless the caller forces it.
            if (!(this.IsDirty || force))
            {
                return Task.CompletedTask;
            }

            // Every current attachment file is registered under ItemKey, not only new ones;
            // attachments without a file are skipped.
            foreach (var file in this.Attachments.Select(attachment => attachment.File)
                         .Where(file => file != null))
            {
                this.ChecklistViewModel.ChecklistStorage.AddFileToCollection(this.ItemKey, file);
            }

            // The whole contact list is written in the same JSON shape LoadAsync reads back.
            var listOfContacts = JsonConvert.SerializeObject(this.Leads.Contacts, Formatting.None);
            this.ChecklistViewModel?.ChecklistStorage?.PutString(this.Number.ToString(), listOfContacts);
            // Once saved, pictures are no longer temporary, so ClearTempFilesAsync must not delete
            // them later.
            this.NewAttachments.Clear();

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override Task ClearTempFilesAsync()
        {
            // Runs the file cleanup off the main thread.
            return DeviceEx.InvokeInBackgroundAsync(() =>
            {
                // Pictures added since the last save are removed only when the step has unsaved changes.
                // This discards pictures from an edit session that was not saved.
                if (this.IsDirty)
                {
                    var files = this.NewAttachments.Select(attachment => attachment.File)
                        .Where(file => file != null);

                    foreach (var file in files)
                    {
                        this.ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(file);
                    }

                    this.NewAttachments.Clear();
                }
            });
        }

        /// <inheritdoc />
        public override async Task ClearAsync()
        {
            // A blank contact is added after clearing so Leads.Current still refers to a contact
            // for the bound fields.
            this.Leads.Clear();
            this.Leads.AddContact();
            // Unsaved pictures are handled first, using NewAttachments, before every remaining
            // attachment file is removed and the collection emptied.
            await this.ClearTempFilesAsync();
            await this.ClearSavedFiles();
            OnPropertyChanged(nameof(Leads));
        }

        /// <inheritdoc />
        public void OnAttachmentsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // OldItems is null for additions, which becomes an empty list here.
            var oldItems = (e.OldItems?.Cast<IAttachmentViewModel>() ??
                            Enumerable.Empty<IAttachmentViewModel>()).ToList();
            switch (e.Action)
            {
                // For removals, replacements and resets each old item's stored file is deleted
                // under ItemKey, it leaves NewAttachments and is disposed; Add and Move only raise
                // the notification below.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    foreach (var attachmentToRemove in oldItems)
                    {
                        this.ChecklistViewModel?.ChecklistStorage?.DeleteFileAsync(this.ItemKey,
                            attachmentToRemove.File);
                        this.NewAttachments.Remove(attachmentToRemove);
                        attachmentToRemove.Dispose();
                    }

                    break;
            }

            OnPropertyChanged(nameof(Attachments));

            this.RefreshAttachmentsEvents(sender, e);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Event handlers are detached before Attachments is cleared, so clearing during
                // disposal does not pass through OnAttachmentsCollectionChanged, which deletes
                // stored files.
                this.UnSubscribeAttachmentsEvents();

                this.Attachments.Clear();
                this.NewAttachments.Clear();
            }

            base.Dispose(disposing);
        }

        #region Overrides of ViewModelBase

        /// <summary>
        /// The step always passes validation, whatever the rationale flag.
        /// </summary>
        protected override bool CheckInternal(bool rationale)
        {
            return true;
        }

        #endregion

        #region Overrides of ViewModelBase

        /// <summary>
        /// Input mode and contact list are left out of generic property storage; contacts are
        /// persisted separately as JSON by SaveAsync.
        /// </summary>
        protected override bool IsPropertyStorable(string propertyName)
        {
            return propertyName != nameof(this.IsManualInputActive)
                && propertyName != nameof(this.Leads);
        }

        #endregion

        /// <summary>
        /// Only opens the scanning modal; this method receives no scan result.
        /// </summary>
        private async Task ScanAsync()
        {
            await this.ViewModelContext.NavigationService.ShowScanningModalAsync();
        }

        private async Task ExecuteToggleContactFunctionsCommandAsync()
        {
            // Both contact functions are always visible; a cancelled dialog returns null and
            // nothing runs.
            var functionToToggle = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(string.Empty, this.ContactActionSheetItems, false, a => a.Caption);
            functionToToggle?.Action(this.ChecklistViewModel.Checklist);
        }

        private async Task ExecuteAttachDocumentCommandAsync()
        {
            var currentChecklistViewModel = this.ChecklistViewModel;
            if (currentChecklistViewModel is not null)
            {
                // Options are filtered for the current checklist: two or more show a dialog,
                // exactly one runs at once, none does nothing. With AttachmentKinds set to Camera
                // only, the camera starts without a dialog.
                var actionSheetItems = this.AttachPictureActionSheetItems?.Where(a => a.IsVisible(currentChecklistViewModel.Checklist)).ToList() ?? new List<ActionSheetItem<IChecklist>>();
                if (actionSheetItems.Count > 1)
                {
                    var selectedAttachmentAction = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Functions_Checklist, actionSheetItems, true, a => a.Caption);
                    selectedAttachmentAction?.Action(currentChecklistViewModel.Checklist);
                }
                else
                {
                    actionSheetItems.FirstOrDefault()?.Action(currentChecklistViewModel.Checklist);
                }
            }
        }

        private async Task ExecuteTakePictureCommandAsync()
        {
            // The taken picture is attached and then disposed at the end of the using block; a
            // cancelled capture returns null and nothing is attached.
            using (var mediaFile =
                await this.ViewModelContext.AttachmentsFactory.TakePictureAsync(
                    this.ViewModelContext.AttachmentsFactory.MediumQualityProfile))
            {
                if (mediaFile != null)
                {
                    await this.AttachFileAsync(mediaFile);
                }
            }
        }

        private async Task ExecuteDeleteCommandAsync()
        {
            // The current contact's picture is deleted from storage before the contact itself is
            // removed.
            if (!string.IsNullOrEmpty(this.Leads.Current.AttachedFileName))
            {
                var attachment = this.Attachments.FirstOrDefault(a => a.FileName == this.Leads.Current.AttachedFileName);
                if (attachment is not null)
                {
                    await this.ChecklistViewModel?.ChecklistStorage?.DeleteFileAsync(this.ItemKey, attachment.File);
                }
            }

            this.Leads.RemoveContact();
            // Removing the last contact leaves an empty list, so a blank one is added to keep
            // Current valid.
            if (this.Leads.IsEmpty)
            {
                this.Leads.AddContact();
            }

            OnPropertyChanged(nameof(Leads));
        }

        private async Task ExecutePickPictureCommandAsync()
        {
            // Files are attached one by one, and each replaces the current contact's picture:
            // picking A then B attaches A, then removes A's file and links B.
            var mediaFiles = await this.ViewModelContext.AttachmentsFactory.PickGalleryPicturesAsync(
                this.ViewModelContext.AttachmentsFactory.MediumQualityProfile);

            foreach (var crossMediaFile in mediaFiles)
            {
                await this.AttachFileAsync(crossMediaFile);
            }
        }

        /// <summary>
        /// A null file means nothing was captured or picked.
        /// </summary>
        private async Task AttachFileAsync(ICrossMediaFile? mediaFile)
        {
            if (mediaFile == null)
            {
                return;
            }

            using (mediaFile)
            {
                var attachment =
                    await this.ViewModelContext.AttachmentsFactory.CreateChecklistItemAttachmentAsync(
                        this.ChecklistViewModel.ChecklistStorage, this.ChecklistItem, mediaFile);
                this.AddAttachment(attachment);

                // When the current contact already had a picture under another name, the old file
                // is removed so each contact keeps one picture; a picture with the same name
                // removes nothing.
                if (!string.IsNullOrEmpty(this.Leads.Current.AttachedFileName) &&
                    !attachment.FileName.Equals(this.Leads.Current.AttachedFileName, StringComparison.Ordinal))
                {
                    var oldAttachment =
                        this.Attachments.FirstOrDefault(f => f.FileName == this.Leads.Current.AttachedFileName);
                    if (oldAttachment is not null)
                    {
                        await this.ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(oldAttachment.File);
                    }
                }

                // Links the new picture to the current contact; raising Leads then refreshes
                // ContactAttachment.
                this.Leads.Current.AttachedFileName = attachment.FileName;
                OnPropertyChanged(nameof(Leads));
            }
        }

        /// <summary>
        /// Adds the specified <paramref name="attachment"/> to the <see cref="Attachments"/> collection.
        /// </summary>
        private void AddAttachment(IChecklistItemDocumentAttachmentViewModel attachment)
        {
            if (attachment == null)
            {
                return;
            }

            // Both collections are changed on the main thread because the view binds to
            // Attachments; the call is not awaited, so the item may appear after this method
            // returns.
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.Attachments.Add(attachment);
                this.NewAttachments.Add(attachment);
            });
        }

        private void BuildAttachPictureActionSheetItems()
        {
            // An AttachmentKinds of 0 places no restriction; otherwise each option is shown only
            // when its flag bit is set, so Camera alone shows the camera option and hides the
            // gallery.
            this.AttachPictureActionSheetItems?.Add(new ActionSheetItem<IChecklist>(AppResources.Properties.Strings.Functions_Camera, s => this.ChecklistItem.AttachmentKinds == 0 || (this.ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.Camera) > 0, this.TakePictureCommand.Execute));
            this.AttachPictureActionSheetItems?.Add(new ActionSheetItem<IChecklist>(AppResources.Properties.Strings.Functions_Gallery, s => this.ChecklistItem.AttachmentKinds == 0 || (this.ChecklistItem.AttachmentKinds & CheckListItemAttachmentKinds.Gallery) > 0, this.PickPictureCommand.Execute));
        }

        private void BuildContactActionSheetItems()
        {
            // Both contact functions are visible for every checklist.
            this.ContactActionSheetItems?.Add(new ActionSheetItem<IChecklist>(AppResources.Properties.Strings.ChecklistItemContactView_Functions_ScanQrCode, s => true, this.ScanCommand.Execute));
            this.ContactActionSheetItems?.Add(new ActionSheetItem<IChecklist>(AppResources.Properties.Strings.ChecklistItemContactView_Functions_DeleteContact, s => true, this.DeleteCommand.Execute));
        }

        private void ExecuteSelectInputMethodCommand(object commandParameter)
        {
            // A true parameter selects manual entry; false, null or any non-bool value selects the
            // business-card mode.
            var showManualInput = commandParameter as bool? ?? false;
            this.IsManualInputActive = showManualInput;
        }

        private async Task LoadAttachmentsAsync()
        {
            try
            {
                // Missing storage yields an empty file sequence rather than an error.
                var files = (this.ChecklistViewModel?.ChecklistStorage?.GetFilesCollection(this.ItemKey, true) ??
                             Enumerable.Empty<IFileEx>());
                var targetCollection = this.Attachments;

                // The current attachment view models and the stored files go to the factory, and
                // its result becomes the collection's content through UpdateAsync; any failure is
                // logged and leaves Attachments unchanged.
                var attachmentViewModels =
                    await this.ViewModelContext.ViewModelFactory
                        .CreateOrUpdateViewModelsAsync<IChecklistItemDocumentAttachmentViewModel>(
                            this.Attachments.Cast<IChecklistItemDocumentAttachmentViewModel>(), files);
                await targetCollection.UpdateAsync(attachmentViewModels, false);
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
            }
        }

        private async Task ClearSavedFiles()
        {
            // Removes the file of every attachment, saved or not, on a background thread.
            await DeviceEx.InvokeInBackgroundAsync(() =>
            {
                var files = this.Attachments.Select(attachment => attachment.File).Where(file => file != null);

                foreach (var file in files)
                {
                    this.ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(file);
                }
            });

            // The collection is emptied on the main thread after the file removal has been
            // started, since the view binds to it.
            await DeviceEx.InvokeOnMainThreadAsync(() => this.Attachments.Clear());
        }
    }
}
