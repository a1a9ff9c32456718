using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.InTouch.XForms.ViewModels.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// This class represents a signature view model.
    /// </summary>
    /// <seealso cref="Pelbevio.InTouch.XForms.ViewModels.ViewModels.ViewModelBase" />
    /// <seealso cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.ISignatureViewModel" />
    public class SignatureViewModel : ViewModelBase, ISignatureViewModel, ISketchPadAwareViewModel
    {
        /// <summary>
        /// The task source
        /// </summary>
        private TaskCompletionSource<bool?> taskSource;

        /// <summary>
        /// The station
        /// </summary>
        private IStation station;

        /// <summary>
        /// The show done icon
        /// </summary>
        private bool showDoneIcon;

        /// <summary>
        /// The signature file
        /// </summary>
        private IFile signatureFile;

        /// <summary>
        /// The background image
        /// </summary>
        private SmartBitmap backgroundImage;

        /// <summary>
        /// The disabled background image
        /// </summary>
        private SmartBitmap disabledBackgroundImage;

        private IEnumerable<string> optionalPrompt;

        private bool signatureEnabled;

        private bool isBlank;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SignatureViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public SignatureViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            SaveSignatureCommand = new CustomCommand(ExecuteSaveSignatureCommandAsync);
            DeleteSignatureCommand = new CustomCommand(ExecuteDeleteSignatureCommandAsync);
            CloseCommand = new CustomCommand(ExecuteCloseCommandAsync);
            EditSignatureCommand = new CustomCommand(ExecuteEditSignatureCommand);
            BuildCancelCheckListActionSheetItems();
        }

        /// <summary>
        /// Gets the sketch.
        /// </summary>
        public Sketch Sketch { get; } = new Sketch();

        /// <summary>
        /// Gets the save signature command.
        /// </summary>
        public ICustomCommand SaveSignatureCommand { get; }

        /// <summary>
        /// Gets the delete signature command.
        /// </summary>
        public ICustomCommand DeleteSignatureCommand { get; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICustomCommand CloseCommand { get; }

        /// <summary>
        /// Gets the edit signature command.
        /// </summary>
        public ICustomCommand EditSignatureCommand { get; }

        /// <summary>
        /// Gets the result task.
        /// </summary>
        public Task<bool?> ResultTask => taskSource?.Task;

        public SmartBitmap BackgroundImage
        {
            get => backgroundImage;
            set => SetValue(ref backgroundImage, value);
        }

        public SmartBitmap DisabledBackgroundImage
        {
            get => disabledBackgroundImage;
            set => SetValue(ref disabledBackgroundImage, value);
        }

        public IEnumerable<string> OptionalPrompt
        {
            get => optionalPrompt;
            set => SetValue(ref optionalPrompt, value);
        }

        public bool SignatureEnabled
        {
            get => signatureEnabled;
            set => SetValue(ref signatureEnabled, value);
        }

        public bool IsBlank
        {
            get => isBlank;
            set => SetValue(ref isBlank, value);
        }

        private List<ActionSheetItem<SignatureViewModel>> CancelSignatureSheetItems { get; } = new List<ActionSheetItem<SignatureViewModel>>();

        /// <summary>
        /// Gets the show done icon.
        /// </summary>
        public bool ShowDoneIcon
        {
            get => showDoneIcon;
            private set => SetValue(ref showDoneIcon, value);
        }

        public SketchPad SketchPad { get; set; }

        /// <summary>
        /// Gets the signature file.
        /// </summary>
        private IFile SignatureFile
        {
            get
            {
                // The lookup result is cached in the field; UpdateAsync clears it so each station
                // looks it up again.
                return signatureFile ??
                       (signatureFile = station?.Tour?.Vehicle?.Company?.Files?.FirstOrDefault(
                           file => file.Type == FileType.Sketch && file.Transmitted != TransmissionStatus.Transmitted && file.Transmitted != TransmissionStatus.Synchronized &&
                                   file.ToNr == station.Tour.CarloTourNr && file.TaNr == station.TaNr && file.StationId == station.CarloStationId && !string.IsNullOrWhiteSpace(file.FileName)));
            }
        }

        /// <summary>
        /// Updates the view model.
        /// </summary>
        /// <param name="data">The data.</param>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Each update creates a new result task for the caller to await, replacing the
            // previous one.
            taskSource      = new TaskCompletionSource<bool?>();
            station         = data as IStation;
            signatureFile   = null;
            var vehicle     = station?.Tour.Vehicle;
            // The done icon shows only when no pending signature exists yet.
            ShowDoneIcon    = SignatureFile == null;

            // An existing signature file becomes the disabled background, which starts the pad in
            // read-only mode until edit is chosen.
            this.InitSketchPad(vehicle.SignatureBackgroundFile()?.FileName, SignatureFile?.FileName, station, ViewModelContext.CheckListHelper.GetNewChecklistStorage(station));
        }

        /// <summary>
        /// Builds the actionsheet checklist items.
        /// </summary>
        private void BuildCancelCheckListActionSheetItems()
        {
            AddActionSheetItem(CancelSignatureSheetItems,Strings.Signature_Clear, s => DeleteSignatureCommand.Execute(s));
            AddActionSheetItem(CancelSignatureSheetItems,Strings.Signature_Save, s => SaveSignatureCommand.Execute(s));
        }
        private void AddActionSheetItem(List<ActionSheetItem<SignatureViewModel>> actionSheetItems,
            string caption,
            Action<SignatureViewModel> action)
        {
            actionSheetItems.Add( new ActionSheetItem<SignatureViewModel>(
                caption,
                s => true,
                action));
        }

        /// <summary>
        /// Executes the close command asynchronous.
        /// </summary>
        private async Task ExecuteCloseCommandAsync()
        {
            // A non-blank pad asks whether to clear or save; dismissing the dialog yields null, so
            // nothing happens and the page stays open.
            if (!IsBlank)
            {
                var result = await ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(
                    Strings.Functions_Signature,
                    CancelSignatureSheetItems.Where(a => a.IsVisible(this)), true, a => a.Caption);
                result?.Action(this);
            }
            else
            {
                await Back(false);
            }
        }

        /// <summary>
        /// Executes the save signature command asynchronous.
        /// </summary>
        private async Task ExecuteSaveSignatureCommandAsync()
        {
            if (!IsBlank)
            {
                // Any pending signature is removed first, so a station keeps at most one unsent
                // sketch.
                await Delete();
                // The temp file is disposed only after the attachment has been created from it.
                using (var file = ViewModelContext.AttachmentsFactory.CreateTempFile(await SketchPad.GetImageAsync(),
                           ".jpg"))
                    await ViewModelContext.AttachmentsFactory.CreateStationAttachmentAsync(station, FileType.Sketch, file);
                await Back(true);
            }
        }

        /// <summary>
        /// Executes the delete signature command asynchronous.
        /// </summary>
        private async Task ExecuteDeleteSignatureCommandAsync()
        {
            await Back(false);
        }

        /// <summary>
        /// Executes the edit signature command.
        /// </summary>
        private void ExecuteEditSignatureCommand()
        {
            ShowDoneIcon = true;
            SignatureEnabled = true;
            SketchPad.Clear();
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        private async Task Delete()
        {
            if (SignatureFile != null)
            {
                await ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(SignatureFile);
            }
        }

        /// <summary>
        /// Backs the specified result.
        /// </summary>
        /// <param name="result">if set to <c>true</c> [result].</param>
        private async Task Back(bool result)
        {
            SketchPad.Clear();
            // Once the result task is finished, later calls only clear the pad, so the page is not
            // popped twice or completed twice.
            if (ResultTask.IsCanceled || ResultTask.IsCompleted || ResultTask.IsFaulted)
            {
                return;
            }

            // The result is set after navigation, so awaiting callers continue with the page
            // already closed.
            await ViewModelContext.NavigationService.BackAsync();
            taskSource?.SetResult(result);
        }
    }
}
