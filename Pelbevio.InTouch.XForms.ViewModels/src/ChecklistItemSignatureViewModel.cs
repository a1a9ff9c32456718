using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.ViewModels.Utils;
using Pelbevio.Mobile.Common;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Represents view model for displaying a signature element in a report or checklist.
    /// </summary>
    /// <seealso cref="ChecklistItemViewModel"/>
    /// <seealso cref="IChecklistItemSignatureViewModel"/>
    public class ChecklistItemSignatureViewModel : ChecklistItemViewModel, IChecklistItemSignatureViewModel, ISketchPadAwareViewModel
    {
        #region Fields

        /// <inheritdoc />
        public SketchPad SketchPad { get; set; }
        private SmartBitmap backgroundImage;
        private SmartBitmap disabledBackgroundImage;
        private IEnumerable<string> optionalPrompt;
        private bool signatureEnabled;
        private bool isBlank;
        private Sketch sketch;
        private bool stylusOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSignatureViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public ChecklistItemSignatureViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            ResetSignatureCommand = new CustomCommand(ExecuteResetSignatureCommandAsync);
            StrokeCompletedCommand = new CustomCommand(ExecuteStrokeCompletedCommand);

            // The stylus preference is app-wide, stored under a fixed key, so every signature item
            // shares it.
            StylusOnly = AppPreferences.Get(STYLUS_SETTING_KEY, false);

        }

        private const string STYLUS_SETTING_KEY = "19FDB406-7E72FCB3-76B8-4B0F-BE0A-F693F04AD161";


        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the default filename for saving signatures.
        /// </summary>
        /// <value>
        /// The extension.
        /// </value>
        protected virtual string Extension { get; } = "jpg";

        /// <summary>
        /// Gets a value indicating whether we should load the default background.
        /// </summary>
        /// <value>
        ///   <c>true</c> if background is supposed to be loaded; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool LoadDefault => true;

        /// <summary>
        /// Gets a value indicating whether we should deserialize any combined drawing information.
        /// </summary>
        /// <value>
        /// <c>true</c> if combined drawing is supposed to be loaded; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool LoadDrawing => false;

        /// <summary>
        /// Gets a value indicating whether the background and drawing should be combined on saving.
        /// </summary>
        /// <value>
        ///   <c>true</c> if supposed to be serialized; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool SaveDrawing => false;

        #endregion

        #region Private Properties

        private IFileEx Signature { get; set; }

        #endregion

        #region Public Properties

        /// <inheritdoc/>
        public string ItemKey { get; private set; }

        /// <summary>
        /// Gets the reset signature command.
        /// </summary>
        /// <value>
        /// The reset signature command.
        /// </value>
        public ICustomCommand ResetSignatureCommand { get; }

        /// <summary>
        /// Gets the stroke completed command.
        /// </summary>
        /// <value>
        /// The stroke completed command.
        /// </value>
        public ICustomCommand StrokeCompletedCommand { get; }

        /// <summary>
        /// Gets or sets the background image.
        /// </summary>
        /// <value>
        /// The background image.
        /// </value>
        public SmartBitmap BackgroundImage
        {
            get => backgroundImage;
            set => SetValue(ref backgroundImage, value);
        }

        /// <summary>
        /// Gets or sets the disabled background image.
        /// </summary>
        /// <value>
        /// The disabled background image.
        /// </value>
        public SmartBitmap DisabledBackgroundImage
        {
            get => disabledBackgroundImage;
            set => SetValue(ref disabledBackgroundImage, value);
        }

        /// <summary>
        /// Gets or sets the optional prompt.
        /// </summary>
        /// <value>
        /// The optional prompt.
        /// </value>
        public IEnumerable<string> OptionalPrompt
        {
            get => optionalPrompt;
            set => SetValue(ref optionalPrompt, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ChecklistItemSignatureViewModel"/> is signature enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if signature enabled; otherwise, <c>false</c>.
        /// </value>
        public bool SignatureEnabled
        {
            get => signatureEnabled;
            set => SetValue(ref signatureEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is blank.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is blank; otherwise, <c>false</c>.
        /// </value>
        public bool IsBlank
        {
            get => isBlank;
            set => SetValue(ref isBlank, value);
        }

        /// <summary>
        /// Gets the sketch.
        /// </summary>
        /// <value>
        /// The sketch.
        /// </value>
        public Sketch Sketch
        {
            get => sketch;
            private set => SetValue(ref sketch, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether only stylus input is accepted.
        /// </summary>
        /// <value>
        /// <c>true</c> if styluses only; otherwise, <c>false</c>.
        /// </value>
        public bool StylusOnly
        {
            get => stylusOnly;
            set
            {
                // Saved before the value is set, so the preference is written even when the value
                // is unchanged.
                AppPreferences.Save(STYLUS_SETTING_KEY, value);
                SetValue(ref stylusOnly, value);
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override Task LoadAsync()
        {
            // Everything below reads and writes storage under this key; it stays null when the
            // checklist or its storage is missing.
            ItemKey = ChecklistViewModel?.ChecklistStorage?.GetItemKey(ChecklistItem);
            string backgroundImageFilename = null;

            // Guid.Parse throws on a malformed value, so a non-blank but invalid background id
            // fails the load.
            if (!string.IsNullOrWhiteSpace(ChecklistItem.BackgroundImageFileGuid))
            {
                // Only company files of the signature-background type with a matching id are used;
                // no match leaves the name null.
                backgroundImageFilename = ViewModelContext.DataRepository?.VehicleSession?.Vehicle?.Company?.Files?.FirstOrDefault(x => x.Type == InTouchService.Contracts.FileType.SignatureBackground && x.Guid == System.Guid.Parse(ChecklistItem.BackgroundImageFileGuid))?.FileName;
            }

            // With no item-specific background, the shared default is used unless a subclass turns
            // LoadDefault off.
            if (string.IsNullOrWhiteSpace(backgroundImageFilename) && LoadDefault)
            {
                backgroundImageFilename = ViewModelContext.FileStorage.SignatureBackgroundFile?.FileName;
            }

            Sketch sketch = null;

            // Drawing mode keeps strokes as JSON text; otherwise the saved image file is loaded
            // instead, so only one of the two is restored.
            if (LoadDrawing)
            {
                var serializedDrawing = ChecklistViewModel?.ChecklistStorage?.GetString(ItemKey, string.Empty);
                if (!string.IsNullOrWhiteSpace(serializedDrawing))
                {
                    try
                    {
                        // Stored text may be a whole sketch or just a bare list of drawing
                        // contexts; the second form is tried when the first fails to parse.
                        sketch = JsonConvert.DeserializeObject<Sketch>(serializedDrawing);
                    }
                    catch
                    {
                        sketch = new Sketch(JsonConvert.DeserializeObject<Collection<DrawingContext>>(serializedDrawing) ?? new Collection<DrawingContext>());
                    }
                }
            }
            else
            {
                Signature = ChecklistViewModel?.ChecklistStorage?.GetFile(ItemKey);
            }

            // Guarantees a non-null sketch, so nothing stored yields an empty one.
            sketch ??= new Sketch();

            Sketch = sketch;

            this.InitSketchPad(backgroundImageFilename, Signature?.FileName, ChecklistViewModel?.Level as InTouchService.Contracts.DataModel.IStation, ChecklistViewModel?.ChecklistStorage);
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override async Task SaveAsync(bool force = false)
        {
            // Skipped when nothing changed or no pad is attached; a blank pad also writes nothing,
            // so an earlier saved image stays.
            if ((IsDirty || force) && SketchPad != null)
            {
                if (!SketchPad.IsBlank)
                {
                    // One-based page counter used in the attachment file suffix, e.g. page 1 with
                    // "jpg" gives "_1.jpg".
                    var i = 1;

                    foreach (var streamTask in GetStreams())
                    {
                        // Each stream is disposed after writing; a null stream skips its page but
                        // still advances the counter.
                        using (var imageStream = await streamTask)
                        {
                            if (imageStream != null)
                            {
                                // An attachment is created only when none exists, so later pages
                                // reuse the first one and an existing file is overwritten in
                                // place.
                                Signature ??= await ViewModelContext.AttachmentsFactory.CreateEmptyChecklistItemAttachmentAsync(ChecklistViewModel?.ChecklistStorage, ChecklistItem, $"_{i}.{Extension}", true);

                                // The file is registered under the item key before the bytes are
                                // written.
                                ChecklistViewModel?.ChecklistStorage?.PutFile(ItemKey, Signature);
                                
                                await Signature.WriteAsync(imageStream);
                            }
                        }

                        i++;
                    }

                    // Strokes are stored as JSON under the same key so the drawing can be edited
                    // again after reload.
                    if (SaveDrawing)
                    {
                        var serializedDrawing = JsonConvert.SerializeObject(Sketch, Formatting.None);
                        ChecklistViewModel?.ChecklistStorage?.PutString(ItemKey, serializedDrawing);
                    }
                }
            }


        }

        /// <inheritdoc />
        public override Task ClearAsync()
        {
            // Assumes a pad is attached; clearing also re-enables signing.
            SketchPad.Clear();
            SignatureEnabled = true;

            if (SaveDrawing)
            {
                ChecklistViewModel?.ChecklistStorage?.DeleteKey(ItemKey);
            }

            return ClearSavedFilesAsync();
        }

        /// <inheritdoc />
        protected override bool CheckInternal(bool rationale)
        {
            // A mandatory item passes with either a saved file or a non-blank pad; a missing pad
            // counts as blank.
            bool hasErrors = IsMandatory && Signature == null && SketchPad?.IsBlank != false;

            // Errors are flagged only once the user has interacted, but the result is returned
            // either way.
            if (IsDirty)
            {
                HasErrors = hasErrors;
            }

            return !hasErrors;
        }

        /// <summary>
        /// Determines whether the specified property is supposed to be persisted.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>
        ///   <c>true</c> if the property is supposed to be persisted; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsPropertyStorable(string propertyName)
        {
            // Only signature changes count as storable; drawing, background and prompt changes do
            // not.
            return propertyName == nameof(Signature);
        }

        /// <summary>
        /// Gets the streams.
        /// </summary>
        /// <returns>
        /// Task returning enumerator of stream of bytes (if there are more than one enabled pages there will be task per page).
        /// </returns>
        protected virtual IEnumerable<Task<Stream>> GetStreams()
        {
            // One stream per page; subclasses with several pages return one task each, numbered in
            // order on save.
            yield return SketchPad.GetImageAsync();
        }

        /// <summary>
        /// Executes the stroke completed command.
        /// </summary>
        protected virtual void ExecuteStrokeCompletedCommand()
        {
            // Raising a signature change after each stroke feeds the storable-property check
            // above.
            OnPropertyChanged(nameof(Signature));
        }

        /// <summary>
        /// Executes the reset signature command asynchronous.
        /// </summary>
        protected virtual async Task ExecuteResetSignatureCommandAsync()
        {
            // Only a confirmed reset deletes the saved file and clears the pad.
            var isConfirmed = await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_Checklist_Signature_Reset_Caption, Strings.Dialog_Checklist_Signature_Reset_Text);
            if (isConfirmed)
            {
                await ClearSavedFilesAsync();
                await ClearAsync();
                OnPropertyChanged(nameof(Signature));
                OnPropertyChanged(nameof(Sketch));
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Guards against disposing twice.
            if (IsDisposed) return;
            if (disposing)
            {
                SketchPad.DisposeSafely();
                Sketch.DisposeSafely();
                Signature = null;
                Sketch = null;
            }

            base.Dispose(disposing);
        }

        private Task ClearSavedFilesAsync()
        {
            return DeviceEx.InvokeInBackgroundAsync(async () =>
            {
                // Deletion needs both storage and a key; without them the reference is kept.
                if (ChecklistViewModel?.ChecklistStorage != null && ItemKey != null)
                {
                    if (Signature != null)
                    {
                        await ChecklistViewModel.ChecklistStorage.DeleteFileAsync(ItemKey, Signature);
                        // Dropping the reference makes the next save create a fresh attachment.
                        Signature = null;
                    }
                }
            });
        }

        #endregion
    }
}
