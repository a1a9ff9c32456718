/*
 * Drives a screen that lists a station's loading units, can capture a signature, and reports the
 * outcome to a caller waiting on ResultTask. UpdateAsync takes an IStation, syncs the child view
 * models through the view model factory, picks the signature mode from configuration by station
 * type, and opens a fresh TaskCompletionSource. Confirming saves a drawn signature as a station
 * file, copies each unit's counts back to its model, marks the station confirmed and completes
 * ResultTask with IsValid. Cancelling completes it with false. Both paths then navigate back and
 * clear the units. Validate, together with the IsBlank hook in OnPropertyChanged, keeps IsValid in
 * step with the sketch pad.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class LoadingUnitsReturnViewModel : ViewModelBase, ILoadingUnitsReturnViewModel, ISketchPadAwareViewModel
    {
        /// <summary>
        /// Cache for the Signature lookup. UpdateSignature resets it so that a new station triggers
        /// a fresh search of the company files.
        /// </summary>
        private IFile signatureFile;

        private SmartBitmap backgroundImage;

        private SmartBitmap disabledBackgroundImage;

        private IEnumerable<string> optionalPrompt;

        private bool signatureVisible;

        private bool signatureEnabled;

        private bool isBlank;

        private bool isValid;

        /// <summary>
        /// The task source
        /// </summary>
        private TaskCompletionSource<bool?> taskSource;

        public Sketch Sketch { get; } = new Sketch();

        public LoadingUnitsReturnViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            this.ConfirmLoadingUnitsCommand = new CustomCommand(this.ExecuteConfirmLoadingUnitsCommandAsync);
            this.CancelCommand = new CustomCommand(this.ExecuteCancelCommandAsync);
            this.ResetSignatureCommand = new CustomCommand(this.ExecuteResetSignatureCommandAsync);

            // Created once and exposed without a setter, so updates and clears change this same
            // collection in place.
            this.LoadingUnits = new SmartObservableCollection<ILoadingUnitViewModel>();

            this.Title = AppResources.Properties.Strings.LoadingUnitReturn_Header;
        }

        public ICustomCommand ConfirmLoadingUnitsCommand
        {
            get;
        }

        public ICustomCommand CancelCommand
        {
            get;
        }

        public ICustomCommand ResetSignatureCommand
        {
            get;
        }

        public SmartObservableCollection<ILoadingUnitViewModel> LoadingUnits
        {
            get;
        }

        public SmartBitmap BackgroundImage
        {
            get => this.backgroundImage;
            set => this.SetValue(ref this.backgroundImage, value, nameof(this.BackgroundImage));
        }

        public SmartBitmap DisabledBackgroundImage
        {
            get => this.disabledBackgroundImage;
            set => this.SetValue(ref this.disabledBackgroundImage, value, nameof(this.DisabledBackgroundImage));
        }

        /// <summary>
        /// Gets or sets the signature prompt
        /// </summary>
        public IEnumerable<string> OptionalPrompt
        {
            get => this.optionalPrompt;
            set => this.SetValue(ref this.optionalPrompt, value, nameof(this.OptionalPrompt));
        }

        /// <summary>
        /// Gets or sets the signature visible.
        /// </summary>
        public bool SignatureVisible
        {
            get => this.signatureVisible;
            set => this.SetValue(ref this.signatureVisible, value, nameof(this.SignatureVisible));
        }

        /// <summary>
        /// Gets or sets the signature enabled.
        /// </summary>
        public bool SignatureEnabled
        {
            get => this.signatureEnabled;
            set => this.SetValue(ref this.signatureEnabled, value, nameof(this.SignatureEnabled));
        }

        /// <summary>
        /// Gets a value indicating whether signature is blank.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is blank; otherwise, <c>false</c>.
        /// </value>
        public bool IsBlank
        {
            get => this.isBlank;
            set => this.SetValue(ref this.isBlank, value, nameof(this.IsBlank));
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get => this.isValid;
            private set => this.SetValue(ref this.isValid, value, nameof(this.IsValid));
        }

        /// <summary>
        /// Gets or sets the sketch pad.
        /// </summary>
        public SketchPad SketchPad { get; set; }

        /// <summary>
        /// Gets the result task.
        /// </summary>
        public Task<bool?> ResultTask => this.taskSource?.Task;

        /// <summary>
        /// Gets or sets the station.
        /// </summary>
        private IStation Station { get; set; }

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        private IFile Signature => this.signatureFile ??=
                                                      this.Station?.Tour?.Vehicle?.Company?.Files?.FirstOrDefault(
                                                           file =>
                                                               file.Type == FileType.LoadingUnitReportSignature &&
                                                               file.Transmitted != TransmissionStatus.TransmittedAndFinished &&
                                                               file.Transmitted != TransmissionStatus.Finished &&
                                                               file.ToNr == this.Station.Tour.CarloTourNr &&
                                                               file.TaNr == this.Station.TaNr &&
                                                               file.StationId == this.Station.CarloStationId &&
                                                               !string.IsNullOrWhiteSpace(file.FileName));

        /// <summary>
        /// Gets or sets the signature mode.
        /// </summary>
        /// <value>
        /// The signature mode.
        /// </value>
        private SignatureMode SignatureMode { get; set; }

        /// <summary>
        /// Updates this instance with the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // A caller still awaiting the previous ResultTask is completed with false before the
            // source is replaced, so it is not left waiting when the view model is reused.
            if (this.taskSource is not null && !this.ResultTask.IsCompleted)
            {
                this.taskSource.SetResult(false);
            }

            // A new source is created on every update; ResultTask is null until the first
            // UpdateAsync.
            this.taskSource = new TaskCompletionSource<bool?>();

            if (data is IStation station)
            {
                this.Station = station;
                // A station with no loading units is treated as an empty list.
                var loadingUnits = this.Station.LoadingUnits ?? Enumerable.Empty<ILoadingUnit>();

                // The existing child view models are passed in together with the models, and the
                // result is then applied to the same LoadingUnits collection.
                var newLoadingUnits = await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(this.LoadingUnits, loadingUnits);
                await this.LoadingUnits.UpdateAsync(newLoadingUnits);

                this.UpdateSignature();
            }

            // Validate also runs when data is not a station, using whatever SignatureMode was set
            // last.
            this.Validate();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // IsBlank has a public setter, and each change re-evaluates IsValid. For example, in
            // RequiredAndIgnorable mode, IsBlank going from true to false turns IsValid from false
            // to true.
            if (propertyName == nameof(this.IsBlank))
            {
                this.Validate();
            }
        }

        /// <summary>
        /// Updates the signature.
        /// </summary>
        private void UpdateSignature()
        {
            // The cache is cleared so that the Signature lookup below searches for the current
            // station.
            this.signatureFile = null;

            var configuration = this.ViewModelContext.ConfigurationProvider.Configuration;

            // Loading and Unloading stations each read their own configured mode; any other
            // station type disables the signature.
            if (this.Station.Type == StationType.Loading)
            {
                this.SignatureMode = configuration.LoadingUnitReportSignatureModeLoading;
            }
            else if (this.Station.Type == StationType.Unloading)
            {
                this.SignatureMode = configuration.LoadingUnitReportSignatureModeUnloading;
            }
            else
            {
                this.SignatureMode = SignatureMode.Disabled;
            }

            var isSignatureVisible = this.SignatureMode != SignatureMode.Disabled;

            if (isSignatureVisible)
            {
                // Reading Signature here also fills the signatureFile cache, which the
                // SignatureEnabled line below depends on.
                this.InitSketchPad(
                    this.Station.Tour.Vehicle.SignatureBackgroundFile()?.FileName,
                    this.Signature?.FileName,
                    this.Station,
                    this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(this.Station));
            }

            this.SignatureVisible = isSignatureVisible;
            // The pad is editable only when no pending signature file matched. ClearSignature
            // enables it again.
            this.SignatureEnabled = this.signatureFile is null;
        }

        /// <summary>
        /// Confirms the loading unit.
        /// </summary>
        private async Task ExecuteConfirmLoadingUnitsCommandAsync()
        {
            // In RequiredAndIgnorable mode with a blank pad, confirming does nothing: there is no
            // navigation and ResultTask stays open.
            if (!this.Validate())
            {
                return;
            }

            try
            {
                // Only a drawn signature is saved. A blank pad in a mode that does not require one
                // produces no file.
                if (this.SignatureMode != SignatureMode.Disabled && !this.IsBlank)
                {
                    var attachmentsFactory = this.ViewModelContext.AttachmentsFactory;
                    // The using block disposes the temporary JPEG file once the station file has
                    // been created from it.
                    using (var file = attachmentsFactory.CreateTempFile(await this.SketchPad.GetImageAsync(), ".jpg"))
                    {
                        await this.ViewModelContext.AttachmentsFactory.CreateStationFileAsync(this.Station, FileType.LoadingUnitReportSignature, file, null);
                    }
                }

                // This runs whether or not a signature was saved, and each unit writes its given
                // and taken counts back to its model.
                foreach (var viewModel in this.LoadingUnits)
                {
                    viewModel.ConfirmLoadingUnit();
                }

                // The station status changes only if there is at least one loading unit.
                if (this.LoadingUnits.Count > 0)
                {
                    await this.ViewModelContext.TourDataRepository.SetStationStatusAsync(this.Station, StationStatus.Confirmed, string.Empty, false, false);
                }
            }
            finally
            {
                // This is in finally, so a waiting caller is released even when saving the file or
                // the status throws. The exception still propagates and skips the navigation
                // below.
                if (this.taskSource is not null && !this.ResultTask.IsCompleted)
                {
                    this.taskSource.SetResult(this.IsValid);
                }
            }

            // Navigation back happens before the pad and the units are cleared.
            await this.ViewModelContext.NavigationService.BackAsync();

            this.SketchPad.Clear();
            this.LoadingUnits.Clear();
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        private async Task ExecuteCancelCommandAsync()
        {
            // Cancelling always reports false to a caller that is still waiting.
            if (this.taskSource is not null && !this.ResultTask.IsCompleted)
            {
                this.taskSource.SetResult(false);
            }

            await this.ViewModelContext.NavigationService.BackAsync();

            this.LoadingUnits.Clear();

            // ClearSignature also removes a matching signature file that was saved earlier and has
            // not been finished, so cancelling discards it.
            await this.ClearSignature();
        }

        /// <summary>
        /// Resets the signature.
        /// </summary>
        private async Task ExecuteResetSignatureCommandAsync()
        {
            // The signature is cleared only when the user accepts the confirmation dialog.
            if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(
                    Strings.Dialog_Checklist_Signature_Reset_Caption,
                    Strings.Dialog_Checklist_Signature_Reset_Text))
            {
                await this.ClearSignature();
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns><c>true</c> if succeed.</returns>
        private bool Validate()
        {
            // Only RequiredAndIgnorable needs a drawn signature. Every other mode, including
            // Disabled, is always valid.
            if (this.SignatureMode == SignatureMode.RequiredAndIgnorable)
            {
                this.IsValid = !this.IsBlank;
            }
            else
            {
                this.IsValid = true;
            }

            return this.IsValid;
        }

        /// <summary>
        /// Clears the signature.
        /// </summary>
        /// <returns>The awaitable <see cref="Task"/>.</returns>
        private async Task ClearSignature()
        {
            // Clearing the pad and enabling it happen before the stored file is removed, so the
            // user can sign again right away.
            this.SketchPad.Clear();
            this.SignatureEnabled = true;

            // Signature uses the cached file from UpdateSignature, or searches the company files
            // when the cache is empty. A match is removed through the attachments factory.
            if (this.Signature is not null)
            {
                await this.ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(this.Signature);
            }
        }
    }
}
