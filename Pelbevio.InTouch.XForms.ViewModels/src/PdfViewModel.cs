/*
 * Shows a PDF attachment in a web view, lets the user draw a signature on a sketch pad over the
 * visible pages, and writes the signature and form field values back into the PDF. Setting
 * Attachment resets per-document state, and OnPropertyChanged then calls LoadPdfAsync, which
 * streams the file into the web view in the background. A PdfSharpCore document is opened lazily
 * in Modify mode the first time Document is read. Saving a signature merges the drawing and form
 * values into that in-memory document and reloads the web view from a stream. Saving the document
 * writes a temporary file, hands it to the attachment and navigates back. PdfPage, PdfWebView and
 * SketchPad are dereferenced without null checks in most paths, so they must be assigned before
 * Attachment is set or any command runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.InTouch.XForms.ViewModels.Utils.Pdf;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class PdfViewModel : ViewModelBase, IPdfViewModel
    {
        private IAttachmentViewModel attachment;
        private string documentPassword;
        private PdfDocument pdfDocument;
        private bool isRunning;
        /// <summary>
        /// Becomes true once EmbedSignature has drawn into the in-memory document, so HasChanges
        /// still reports a change after the sketch pad has been cleared.
        /// </summary>
        private bool signed;
        /// <summary>
        /// Set by LoadPdfAsync before its background work starts, so a second call from the
        /// property change or LoadPdfCommand does not load the same attachment twice; ResetDocument
        /// clears it.
        /// </summary>
        private volatile bool loaded;

        public Sketch Sketch { get; } = new Sketch();

        /// <summary>
        /// Choices offered by the close dialog when there are unsaved changes; filled once by
        /// BuildActionSheetItems in the constructor.
        /// </summary>
        private List<ActionSheetItem<PdfDocument>> ActionSheetItems { get; } = new List<ActionSheetItem<PdfDocument>>();

        public PdfViewModel(IViewModelContext context) : base(context)
        {
            EnableSignatureCommand = new CustomCommand(this.ExecuteEnableSignatureCommandAsync);
            SaveSignatureCommand = new CustomCommand(this.ExecuteSaveSignatureCommandAsync);
            ClearDocumentCommand = new CustomCommand(this.ExecuteClearDocumentCommandAsync);
            SaveDocumentCommand = new CustomCommand(this.ExecuteSaveDocumentCommandAsync);
            CloseCommand = new CustomCommand(this.ExecuteCloseCommandAsync);
            LoadPdfCommand = new CustomCommand(this.ExecuteLoadPdfCommandAsync);
            OpenExternalViewerCommand = new CustomCommand(this.ExecuteOpenExternalViewerCommandAsync);

            this.BuildActionSheetItems();
        }

        public IPdfPage PdfPage { get; set; }

        public PdfWebView PdfWebView { get; set; }

        public SketchPad SketchPad { get; set; }

        public ICustomCommand EnableSignatureCommand { get; }

        public ICustomCommand SaveSignatureCommand { get; }

        public ICustomCommand ClearDocumentCommand { get; }

        public ICustomCommand CloseCommand { get; }

        public ICustomCommand LoadPdfCommand { get; }

        public ICustomCommand OpenExternalViewerCommand { get; }

        public bool IsRunning
        {
            get => this.isRunning;
            private set => this.SetValue(ref this.isRunning, value);
        }

        public IAttachmentViewModel Attachment
        {
            get => this.attachment;
            set
            {
                if (this.attachment == value)
                {
                    return;
                }

                this.Log
                    .Debug($"Displaying PDF document {value.FileName}.");

                // ResetDocument nulls the backing field, so SetValue always sees a change and
                // raises the notification that starts LoadPdfAsync. This holds even when the same
                // attachment is assigned again, as ClearDocument does.
                this.ResetDocument();
                this.SetValue(ref this.attachment, value);
            }
        }

        public string DocumentPassword
        {
            get => this.documentPassword;
            set
            {
                if (this.documentPassword == value)
                {
                    return;
                }

                this.Log.Debug("Setting document password.");

                this.documentPassword = value;
            }
        }

        internal ICustomCommand SaveDocumentCommand { get; }

        /// <summary>
        /// Null while no attachment is set.
        /// </summary>
        private IFile File => Attachment?.File;

        /// <summary>
        /// Opened on first read and cached. A null result from LoadPdfDocument is not kept, so
        /// every later read tries to open the file again.
        /// </summary>
        private PdfDocument Document => pdfDocument ?? (pdfDocument = LoadPdfDocument());

        /// <summary>
        /// Falls back to the sketch pad's current margin when the web view cannot report viewport
        /// coordinates; otherwise the margins are derived from the document's page geometry.
        /// </summary>
        public async Task<Thickness> RecalculateMarginsAsync()
        {
            WebViewCoordinates result = await WebViewCoordinates.CalculateViewportCoordinatesAsync(this.PdfWebView);

            if (result == null)
            {
                return SketchPad.Margin;
            }

            return result.CalculateMargins(Document, SketchPad.Margin);
        }

        /// <summary>
        /// Only a change of Attachment starts a load; LoadPdfAsync itself ignores the call if the
        /// web view is not ready or the document was already loaded.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Attachment))
            {
                await this.LoadPdfAsync();
            }
        }
        /// <summary>
        /// Checked in order: embedded signature, strokes on the pad, then unsaved form edits in the
        /// web view. The web view is queried only when the first two are false, and a null sketch
        /// pad counts as having no strokes.
        /// </summary>
        private async Task<bool> HasChanges()
        {
            return this.signed
                    || this.SketchPad?.IsBlank == false
                    || await this.PdfWebView.HasFormsChangesAsync();
        }

        /// <summary>
        /// Opens the attachment file for modification with the password held by the web view. It
        /// returns null when there is no file name or when opening throws; both cases are logged.
        /// </summary>
        private PdfDocument LoadPdfDocument()
        {
            try
            {
                IFile file = File;

                if (file == null
                    || String.IsNullOrEmpty(file.FileName))
                {
                    this.Log.Error("Document URL is null.");

                    return null;
                }

                this.Log
                    .Debug($"Loading PDF document from {file.FileName}.");

                return PdfReader.Open(file.FileName, this.PdfWebView.DocumentPassword, PdfDocumentOpenMode.Modify);
            }
            catch (Exception ex)
            {
                this.Log.Error("Failed to load PDF document.", ex);
            }

            return null;
        }

        /// <summary>
        /// Clears all per-document state, writing the attachment field directly so no change
        /// notification is raised here.
        /// </summary>
        private void ResetDocument()
        {
            this.attachment = null;
            this.pdfDocument = null;
            this.signed = false;
            this.loaded = false;
            this.PdfWebView.DocumentPassword = null;
            this.SketchPad.IsEnabled = false;
        }

        #region Command methods

        /// <summary>
        /// Does nothing if the pad is already on or the PDF cannot be opened. Otherwise it shows
        /// the pad, wipes old strokes and closes web view overlays so they do not sit above the
        /// drawing surface.
        /// </summary>
        private async Task ExecuteEnableSignatureCommandAsync()
        {
            if (this.SketchPad.IsEnabled)
            {
                this.Log.Warn("Signature pad already enabled.");

                return;
            }

            if (Document == null)
            {
                this.Log.Error("Document is not loaded.");

                return;
            }

            PdfPage.ToggleSketchPadEnabled();

            this.Log.Debug("Initializing signature pad.");

            this.SketchPad.Clear();
            await this.PdfWebView.CloseOverlaysAsync();
        }

        /// <summary>
        /// A blank pad is simply switched off. Otherwise the strokes and form values are merged
        /// into the same in-memory document, and the web view is reloaded from a memory stream.
        /// Edits therefore build up on one PdfDocument instance until it is saved or reset.
        /// </summary>
        private async Task ExecuteSaveSignatureCommandAsync()
        {
            if (SketchPad.IsEnabled == false)
            {
                this.Log
                    .Warn("Signature pad is not enabled.");

                return;
            }

            var document = Document;

            if (document == null)
            {
                this.Log
                    .Error("Document is not loaded.");

                return;
            }

            if (SketchPad.IsBlank == false)
            {
                try
                {
                    this.IsRunning = true;

                    // Disabling the sketch allows all forms' values to be retrieved
                    PdfPage.ToggleSketchPadEnabled();

                    using (var stream = await GetUpdatedPdfAsStreamAsync(document))
                    {
                        await PdfWebView.LoadDocumentAsync(stream);
                    }
                }
                catch (Exception ex)
                {
                    this.Log.Error("Failed to save temporary PDF document.", ex);
                }
                finally
                {
                    this.IsRunning = false;
                }
            }
            else
            {
                PdfPage.ToggleSketchPadEnabled();
            }
        }

        /// <summary>
        /// With the pad on, only the current strokes are discarded. Otherwise confirmation is asked
        /// when there are changes or the file has a Parent, and the document is reverted only if
        /// the user agrees.
        /// </summary>
        private async Task ExecuteClearDocumentCommandAsync()
        {
            if (this.SketchPad.IsEnabled)
            {
                this.SketchPad.Clear();
                PdfPage.ToggleSketchPadEnabled();
            }
            else if (await this.HasChanges() || this.File.Parent != null)
            {
                if (!await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_PdfDocument_Clear_Caption, Strings.Dialog_PdfDocument_Clear_Text))
                {
                    this.Log.Info("ExecuteClearDocumentCommandAsync: User cancelled clear operation.");
                    return;
                }

                await ClearDocument();
            }
        }

        /// <summary>
        /// The attachment is captured before ResetDocument nulls it. Assigning it back after Revert
        /// passes the setter's equality check because the field is null, which triggers a fresh
        /// load of the reverted file.
        /// </summary>
        private async Task ClearDocument()
        {
            var currentAttachment = this.Attachment;
            this.SketchPad.Clear();
            this.ResetDocument();

            await currentAttachment.Revert();
            this.Attachment = currentAttachment;
        }

        /// <summary>
        /// Writes the updated PDF to a temporary file, passes it to the attachment and navigates
        /// back. On any exception IsRunning is reset, the error is logged and the page stays open.
        /// </summary>
        private async Task ExecuteSaveDocumentCommandAsync()
        {
            try
            {
                PdfDocument document = Document;

                if (document == null)
                {
                    this.Log.Error("Document is not loaded.");

                    return;
                }

                this.IsRunning = true;

                IAttachmentViewModel currentAttachment = this.Attachment;

                ICrossMediaFile file = await GetUpdatedPdfAsFileAsync(document);
                await currentAttachment.SaveAttachmentAsync(file);

                this.IsRunning = false;

                await Back();
            }
            catch (Exception ex)
            {
                this.IsRunning = false;

                this.Log.Error("Failed to save PDF document.", ex);
            }
        }

        /// <summary>
        /// Read-only attachments, or ones without changes, close at once. Otherwise only the action
        /// sheet items visible for the current document are offered, and a null choice means the
        /// dialog was cancelled.
        /// </summary>
        private async Task ExecuteCloseCommandAsync()
        {
            if (this.Attachment.IsReadOnly || !await this.HasChanges())
            {
                await this.Back();
                return;
            }

            var action = await ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Dialog_PdfDocument_Close_Caption,
                                                                                                 this.ActionSheetItems.Where(a => a.IsVisible(this.Document)),
                                                                                                 true,
                                                                                                 a => a.Caption);

            if (action == null)
            {
                this.Log.Debug($"User cancelled close dialog.");

                return;
            }

            action.Action(this.Document);
        }

        private Task ExecuteLoadPdfCommandAsync()
        {
            return this.LoadPdfAsync();
        }

        /// <summary>
        /// When there are changes, an updated copy is written first and opened instead of the
        /// original file.
        /// </summary>
        private async Task ExecuteOpenExternalViewerCommandAsync()
        {
            if (File == null)
            {
                this.Log.Warn("No document loaded.");

                return;
            }

            string filePath = File.FileName;

            if (await this.HasChanges())
            {
                var file = await GetUpdatedPdfAsFileAsync(this.Document);
                // The path opened is rebuilt from the cache directory's "mediafiles" folder and
                // the temporary file's name, not taken from file.Path directly.
                filePath = global::System.IO.Path.Combine(FileStorageHelper.CacheDir, "mediafiles", global::System.IO.Path.GetFileName(file.Path));
            }

            // Opening needs both a viewer that can handle the path and storage permission. The
            // permission request shows a rationale alert when one is needed.
            bool opened = this.ViewModelContext
                              .DocumentInteraction
                              .CanOpenDocument(filePath);

            if (opened)
            {
                opened = await Permissions.IsStoragePermissionGrantedAsync(request: true,
                                                                           rationale: () => this.ViewModelContext
                                                                                                     .NavigationService
                                                                                                     .DisplayMessageAlertAsync(Strings.Notification_Permission_Title,
                                                                                                                                Strings.Notification_Permission_Storage,
                                                                                                                                Strings.Alert_Settings,
                                                                                                                                Strings.Dialog_Ok));
            }

            if (opened)
            {
                this.ViewModelContext
                    .DocumentInteraction
                    .OpenDocument(filePath);
            }
            else
            {
                this.Log.Warn($"Unable to open document '{filePath}'.");

                await this.ViewModelContext
                          .NavigationService
                          .DisplayMessageAlertAsync(Strings.Dialog_Error_Caption,
                                                     String.Format(Strings.Dialog_Attachment_Not_Openable, Path.GetFileName(filePath)));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Draws the pad's strokes onto every page currently visible in the web view. Each page
        /// gets an offset relative to the current page; for example, visible pages 3 and 4 with
        /// current page 3 give offsets 0 and 1.
        /// </summary>
        private async Task EmbedSignature(PdfDocument document)
        {
            if (this.SketchPad.IsBlank)
            {
                return;  // No signature to embed
            }

            this.Log.Debug("Embedding document signature.");

            WebViewCoordinates webViewCoordinatesCurrentPage = await WebViewCoordinates.CalculateViewportCoordinatesAsync(this.PdfWebView);

            if (webViewCoordinatesCurrentPage == null)
            {
                this.Log.Error("Viewport coordinates are not available.");

                return;
            }

            foreach (var visiblePageIndice in webViewCoordinatesCurrentPage.VisiblePageIndices)
            {
                PdfSignatureDrawer.DrawSignature(this.SketchPad, document, webViewCoordinatesCurrentPage, visiblePageIndice - webViewCoordinatesCurrentPage.CurrentPageIndex);
            }

            // The pad is cleared after drawing so the same strokes are not embedded again by a
            // later save.
            this.signed = true;
            this.SketchPad.Clear();
        }

        /// <summary>
        /// Returns early when the document has no AcroForm fields. Otherwise the field values are
        /// read from the web view as string pairs and written into the document.
        /// </summary>
        private async Task EmbedAcroForms(PdfDocument document)
        {
            if ((document.AcroForm?.Fields?.Any() ?? false) == false)
            {
                return;  // Nothing to update
            }

            this.Log.Debug("Embedding document form fields.");

            PdfDocument documentVariable = document;
            Dictionary<string, string> acroForms = await PdfWebView.GetAcroFormsFieldValuesAsync();
            PdfAcroformsFiller.FillAcroforms(documentVariable, acroForms);
        }

        /// <summary>
        /// The signature is drawn before the form fields are filled. Both steps modify the passed
        /// document in place.
        /// </summary>
        private async Task UpdatePdfAsync(PdfDocument document)
        {
            await this.EmbedSignature(document);
            await this.EmbedAcroForms(document);
        }

        /// <summary>
        /// The output name is the document's file name without extension, with "_signed" appended
        /// only if it is not already present. For example, "report" becomes "report_signed", while
        /// "report_signed" stays unchanged.
        /// </summary>
        private async Task<ICrossMediaFile> GetUpdatedPdfAsFileAsync(PdfDocument document)
        {
            await UpdatePdfAsync(document);

            string filename = Path.GetFileNameWithoutExtension(this.Document.FullPath);

            if (filename.Contains("_signed") == false)
            {
                filename += "_signed";
            }

            ICrossMediaFile file = this.ViewModelContext
                                       .AttachmentsFactory
                                       .CreateTempFile(filename,
                                                        ".pdf");

            document.Save(file.Path);

            return file;
        }

        /// <summary>
        /// Serves the signature-save path, which reloads the web view from memory without writing a
        /// file.
        /// </summary>
        private async Task<MemoryStream> GetUpdatedPdfAsStreamAsync(PdfDocument document)
        {
            await UpdatePdfAsync(document);

            // The caller disposes the stream. The position is moved back to the start after Save.
            MemoryStream stream = new MemoryStream();

            document.Save(stream);
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Runs only when the web view is initialized, nothing is loaded yet and the attachment has
        /// a file name. Setting loaded before the background work makes any overlapping call skip.
        /// </summary>
        private async Task LoadPdfAsync()
        {
            if (await this.PdfWebView.IsInitializedAsync()
                && !this.loaded
                && this.File != null
                && !String.IsNullOrWhiteSpace(this.File.FileName)
                && this.PdfWebView != null)
            {
                this.loaded = true;

                await DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    try
                    {
                        this.IsRunning = true;

                        // A missing file loads nothing, yet loaded stays true until the next
                        // reset.
                        if (global::System.IO.File.Exists(this.File.FileName))
                        {
                            using (var fileStream = global::System.IO.File.OpenRead(this.File.FileName))
                            {
                                await this.PdfWebView.LoadDocumentAsync(fileStream);
                            }

                            // Hide sketch pad if editing disabled
                            await this.PdfPage.SetEditingEnabledAsync(!this.Attachment.IsReadOnly && this.Document != null);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Log.Warn("PDF not found.", ex);
                    }
                    finally
                    {
                        this.IsRunning = false;
                    }
                });
            }
        }

        /// <summary>
        /// Per-document state is cleared before navigating, so the view model holds no document
        /// when the page is left.
        /// </summary>
        private async Task Back()
        {
            this.ResetDocument();
            await this.ViewModelContext
                      .NavigationService
                      .BackAsync();
        }

        /// <summary>
        /// Both choices are always visible. Save runs SaveDocumentCommand, while clear reverts the
        /// attachment and then navigates back.
        /// </summary>
        private void BuildActionSheetItems()
        {
            this.ActionSheetItems.Clear();
            this.ActionSheetItems.Add(
                new ActionSheetItem<PdfDocument>(
                    Strings.Signature_Save,
                    doc => true,
                    doc => ((ICommand)SaveDocumentCommand).Execute(doc)));
            this.ActionSheetItems.Add(
                new ActionSheetItem<PdfDocument>(
                    Strings.Checklist_Clear,
                    doc => true,
                    async doc =>
                    {
                        await this.ClearDocument();
                        await this.Back();
                    }));
        }

        #endregion
    }
}
