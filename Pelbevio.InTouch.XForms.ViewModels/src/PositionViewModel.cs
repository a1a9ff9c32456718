/*
 * Prepares one tour position for display: its text lines, its SSCC codes split into regular codes
 * and overs, its checklist state, and commands to edit, remove, add overs or open a checklist.
 * UpdateAsync drives the flow. Setting Position derives the lines and the permission flags from
 * the vehicle configuration. Then a checklist view model is reused or created, and then the SSCC
 * lists are rebuilt. Checklist storages and checklist view models are cached under a key of
 * station id, item guid and checklist number. Each cache is cleared before a new entry is added,
 * so it keeps only the latest key. Scanning-state events and an optional-SSCC-view message keep
 * the overs, edit and shortened-view flags current until Dispose unsubscribes.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.XForms.AppResources.Properties;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.InTouch.XForms.Utils.Input;
    using Pelbevio.InTouch.XForms.Utils.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
    using Pelbevio.InTouch.XForms.ViewModels.Customs;
    using Pelbevio.Mobile.Common;
    using Pelbevio.Mobile.Contracts;
    using Xamarin.Forms;
    using StationType = Pelbevio.InTouch.InTouchService.Contracts.StationType;

    /// <summary>
    /// A ViewModel representing an item of a tour's position list.
    /// </summary>
    public class PositionViewModel : ViewModelBase, IPositionViewModel
    {
        /// <summary>
        /// Written only through the Position setter, which ignores null, so after the first real
        /// position it never goes back to null.
        /// </summary>
        private IPosition position;

        /// <summary>
        /// Holds either the detail lines of the position or, when there are none, its header as the
        /// single entry.
        /// </summary>
        private IList<string> lineValues;

        /// <summary>
        /// Computed once per Position assignment from configuration, station type and station
        /// scanning status.
        /// </summary>
        private bool isAddingOversAllowed;

        /// <summary>
        /// Raw permission from the position and configuration; the public IsEditAllowed also blocks
        /// editing while overs are being scanned.
        /// </summary>
        private bool isEditAllowed;

        private bool hasSsccs;

        /// <summary>
        /// The Position setter keeps this and showChecklistUnderPosition from both being true at
        /// the same time.
        /// </summary>
        private bool openChecklistInSeparateDialog;

        private bool showChecklistUnderPosition;

        /// <summary>
        /// Filled only when the checklist opens in a separate dialog, and cleared in every other
        /// case.
        /// </summary>
        private string checklistDesignation;

        /// <summary>
        /// Owned by this view model and released through DisposeChecklist, either on Dispose or
        /// when a different checklist key is needed.
        /// </summary>
        private IChecklistViewModel checklistViewModel;

        /// <summary>
        /// Recomputed in RefreshSsccsAsync and whenever the optional SSCC view message arrives.
        /// </summary>
        bool optionalSsccViewActive = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionViewModel" /> class.
        /// </summary>
        public PositionViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            // Created before any update so that bindings start with empty lists rather than null.
            Codes = new SmartObservableCollection<ISsccViewModel>();
            Overs = new SmartObservableCollection<ISsccViewModel>();

            // Has no can-execute check; the command itself decides whether to start or stop overs
            // scanning.
            ToggleAddingOversCommand = new CustomCommand(
                async () => await ExecuteToggleAddingOversCommandAsync());

            // Can-execute reads IsEditAllowed, which also depends on the current scanning state.
            ShowEditCommand = new CustomCommand(
                async () => await ExecuteShowEditCommandAsync(),
                () => IsEditAllowed);

            EditCommand = new CustomCommand(
                async () => await ExecuteEditCommandAsync(),
                () => IsEditAllowed);

            RemoveCommand = new CustomCommand(
                async () => await ExecuteRemoveCommandAsync(),
                () => IsEditAllowed);

            // Enabled only when the position's checklist is configured to open in a dialog.
            OpenChecklistCommand = new CustomCommand(
                async () => await ExecuteOpenChecklistCommandAsync(),
                () => OpenChecklistInSeparateDialog);

            // Whether the edit commands can run follows IsEditAllowed, set with the position.
            PropertyChangedFunctions.Add(nameof(IsEditAllowed), new List<Action> { ShowEditCommand.ChangeCanExecute, EditCommand.ChangeCanExecute, RemoveCommand.ChangeCanExecute });

            // Raised when scanning states change; the handler re-announces the properties that
            // depend on the overs state.
            this.ViewModelContext.ScanningStateChanged += OnScanningStateChanged;

            // The message only refreshes the shortened SSCC view flag; the lists are not rebuilt
            // here.
            this.ViewModelContext.MessageBus.Subscribe(
                this.ViewModelContext.MessageBus,
                InTouch.Contracts.InTouchMessages.OptionalSsccViewUnloadingChanged,
                this.OnOptionalSsccViewUnloadingChanged);
        }

        /// <summary>
        /// Gets a collection of ssc codes inside the position.
        /// </summary>
        public SmartObservableCollection<ISsccViewModel> Codes { get; }

        /// <summary>
        /// Gets a collection of overs of the position.
        /// </summary>
        public SmartObservableCollection<ISsccViewModel> Overs { get; }

        /// <summary>
        /// Gets a view model managing information about checklists.
        /// </summary>
        public IChecklistViewModel ChecklistViewModel
        {
            get
            {
                return checklistViewModel;
            }

            private set
            {
                SetValue(ref checklistViewModel, value);
            }
        }

        /// <summary>
        /// Gets a command to toggle the adding of overs to the position.
        /// </summary>
        public ICustomCommand ToggleAddingOversCommand { get; }

        /// <summary>
        /// Gets a command show a dialog with edit possibilities of a position.
        /// </summary>
        public ICustomCommand ShowEditCommand { get; }

        /// <summary>
        /// Gets a command to edit a position.
        /// </summary>
        public ICustomCommand EditCommand { get; }

        /// <summary>
        /// Gets a command to remove a position.
        /// </summary>
        public ICustomCommand RemoveCommand { get; }

        /// <summary>
        /// Gets a command to open a checklist.
        /// </summary>
        public ICustomCommand OpenChecklistCommand { get; }

        /// <summary>
        /// Gets the actual tour position.
        /// </summary>
        public IPosition Position
        {
            get
            {
                return position;
            }

            private set
            {
                // A null value keeps the previous position, so an UpdateAsync with non-position
                // data still refreshes the checklist and SSCCs of the old one.
                if (value == null)
                {
                    return;
                }

                SetValue(ref position, value);
                // Finds the first position with the same ItemGuid across all associated stations.
                // It stays null when none matches, which turns off the unloading error filter in
                // RefreshSsccsAsync.
                AssociatedLoadingPosition = value.Station.AssociatedStations
                    .SelectMany(s => s.Positions)
                    .FirstOrDefault(p => p.ItemGuid == value.ItemGuid);

                // Null lines become empty strings and missing Details or Lines give an empty list.
                // For example, lines [null, "A"] become ["", "A"].
                var lines = value.Details?.Lines?
                    .Select(d => d?.Value ?? string.Empty)
                    .ToList() ?? new List<string>();

                // The header is only a fallback; a blank or whitespace header leaves the list
                // empty.
                if (!lines.Any())
                {
                    if (!string.IsNullOrWhiteSpace(value.Details?.Header))
                    {
                        lines.Add(value.Details?.Header);
                    }
                }

                LineValues = lines;

                // All five conditions must hold. Comparing Any with true makes a missing loading
                // configuration count as no overs entry.
                IsAddingOversAllowed = ClientConfiguration.CreatingSsccOnDeviceAllowed
                    && ClientConfiguration.SsccConfigurationActive
                    && ClientConfiguration.SsccLoadingConfiguration?.Any(
                        c => c.ScanType == SsccConfigurationType.Overs) == true
                    && value.Station.Type == StationType.Loading
                    && ViewModelContext.StationStatusHelper.ScanningAllowed(value.Station);

                // A null EditAllowed counts as not allowed, and null or empty package or article
                // lists also block editing.
                IsEditAllowed = value.EditAllowed == true
                    && ClientConfiguration.CreatingPositionsAllowed
                    && value.Station.Type == StationType.Loading
                    && ClientConfiguration.Packages?.Any() == true
                    && ClientConfiguration.Articles?.Any() == true;

                // A check is done if the position has a checklist and the corresponding setting
                // was set.
                var checklistNumber = GetChecklistNumber();
                // Dialog mode depends on the display setting for the station's own type and needs
                // a checklist number above zero.
                OpenChecklistInSeparateDialog = ((value.Station.Type == StationType.Loading && ClientConfiguration.ChecklistPositionLoadingDisplayType
                    == PositionChecklistDisplay.OpenedInDialog)
                    || (value.Station.Type == StationType.Unloading && ClientConfiguration.ChecklistPositionUnloadingDisplayType
                    == PositionChecklistDisplay.OpenedInDialog))
                    && checklistNumber > 0;
                if(OpenChecklistInSeparateDialog)
                {
                    ShowChecklistUnderPosition = false;
                    // Reading ChecklistStorage here creates and caches the storage for the new key
                    // if it is not cached yet.
                    ChecklistDesignation = ChecklistStorage?.Checklist?.Designation;
                }
                else if (checklistNumber > 0)
                {
                    ShowChecklistUnderPosition = true;
                    ChecklistDesignation = null;
                }
                else
                {
                    OpenChecklistInSeparateDialog = false;
                    ShowChecklistUnderPosition = false;
                    ChecklistDesignation = null;
                }

                // IsChecklistValid is computed rather than stored, so its change has to be
                // announced by hand.
                OnPropertyChanged(nameof(IsChecklistValid));
            }
        }

        /// <summary>
        /// Gets the checklist title.
        /// </summary>
        public string ChecklistDesignation
        {
            get
            {
                return checklistDesignation;
            }

            private set
            {
                SetValue(ref checklistDesignation, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the checklist is valid to be allowed to continue.
        /// </summary>
        public bool IsChecklistValid
        {
            get
            {
                // Stays true when there is no position, no checklist number or no storage.
                var isValid = true;
                if (Position != null && GetChecklistNumber() > 0)
                {
                    var checklistStorage = ChecklistStorage;
                    if (checklistStorage != null)
                    {
                        // The && operators bind before ||. The checklist is valid if it is
                        // confirmed and valid, or if it is empty or unconfirmed and not mandatory;
                        // a missing checklist counts as not mandatory. For example, a confirmed,
                        // invalid, non-empty optional checklist gives false.
                        isValid = checklistStorage.Confirmed && checklistStorage.Valid
                                || (checklistStorage.IsEmpty || !checklistStorage.Confirmed)
                                && (!checklistStorage.Checklist?.IsMandatory ?? true);
                    }
                }

                return isValid;
            }
        }

        /// <summary>
        /// Gets the border color of the checklist view.
        /// </summary>
        public Color ChecklistBorderColor
        {
            get
            {
                // A missing storage counts as not empty, so the colour then follows
                // IsChecklistValid alone.
                var checklistIsEmpty = ChecklistStorage?.IsEmpty ?? false;
                var checklistIsMandatory = ChecklistStorage?.Checklist?.IsMandatory == true;
                var valid = IsChecklistValid;

                // Emptiness is checked before validity, so an empty mandatory checklist shows the
                // accent colour even though it is also invalid.
                if (checklistIsEmpty)
                {
                    if (checklistIsMandatory)
                    {
                        return Xamarin.Forms.Application.Current.Resources.ResolveValueFromDictionary(
                            "Color.Accent",
                            Color.White);
                    }
                    else
                    {
                        return Xamarin.Forms.Application.Current.Resources.ResolveValueFromDictionary(
                            "Color.Warning",
                            Color.White);
                    }
                }
                else if (valid)
                {
                    return Xamarin.Forms.Application.Current.Resources.ResolveValueFromDictionary(
                        "Color.Positive",
                        Color.White);
                }
                else
                {
                    return Xamarin.Forms.Application.Current.Resources.ResolveValueFromDictionary(
                        "Color.Negative",
                        Color.White);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the adding of overs is allowed.
        /// </summary>
        public bool IsAddingOversAllowed
        {
            get
            {
                return isAddingOversAllowed;
            }

            private set
            {
                SetValue(ref isAddingOversAllowed, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the scanning process is adding overs.
        /// </summary>
        public bool IsAddingOvers => ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.Overs);

        /// <summary>
        /// Gets a value indicating whether there is any ssc.
        /// </summary>
        public bool HasSsccs
        {
            get
            {
                return hasSsccs;
            }

            private set
            {
                SetValue(ref hasSsccs, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the editing of the position is allowed.
        /// </summary>
        public bool IsEditAllowed
        {
            get
            {
                // Editing is blocked while the overs scanning state is active.
                // OnScanningStateChanged announces this property, and the constructor ties that
                // name to the can-execute refresh of the three edit commands.
                return isEditAllowed && !ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.Overs);
            }

            private set
            {
                SetValue(ref isEditAllowed, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the checklist should be opened in a separate dialog.
        /// </summary>
        public bool OpenChecklistInSeparateDialog
        {
            get
            {
                return openChecklistInSeparateDialog;
            }

            private set
            {
                SetValue(ref openChecklistInSeparateDialog, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the checklist should be shown under the position.
        /// </summary>
        public bool ShowChecklistUnderPosition
        {
            get
            {
                return showChecklistUnderPosition;
            }

            private set
            {
                SetValue(ref showChecklistUnderPosition, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the shortened sscc view should used.
        /// </summary>
        public bool OptionalSsccViewActive
        {
            get
            {
                return optionalSsccViewActive;
            }

            private set
            {
                SetValue(ref optionalSsccViewActive, value);
            }
        }

        /// <summary>
        /// Gets a collection of strings to be displayed on the view. Every string is displayed in an own line.
        /// </summary>
        public IList<string> LineValues
        {
            get
            {
                return lineValues;
            }

            private set
            {
                SetValue(ref lineValues, value);
            }
        }

        /// <summary>
        /// Cache of checklist view models by checklist identifier; GetChecklistViewModelAsync
        /// clears it before every new entry.
        /// </summary>
        private ConcurrentDictionary<string, IChecklistViewModel> ChecklistViewModelMemory { get; }
            = new ConcurrentDictionary<string, IChecklistViewModel>();

        /// <summary>
        /// Cache of checklist storages by checklist identifier; the ChecklistStorage getter clears
        /// it before every new entry.
        /// </summary>
        private ConcurrentDictionary<string, IChecklistStorage> ChecklistStorageMemory { get; }
            = new ConcurrentDictionary<string, IChecklistStorage>();

        /// <summary>
        /// Creates a storage for any non-null Position, including when the checklist number is 0.
        /// Repeated reads with the same key return the same instance.
        /// </summary>
        private IChecklistStorage ChecklistStorage
        {
            get
            {
                if (Position is IPosition currentPosition)
                {
                    var identifier = GetChecklistIdentifier(GetChecklistNumber());

                    if (ChecklistStorageMemory.TryGetValue(identifier, out var identifiedStorage))
                    {
                        return identifiedStorage;
                    }

                    // Dropping the other entries means that a change of station, item or checklist
                    // number replaces the cached storage.
                    ChecklistStorageMemory.Clear();

                    var currentStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(
                        currentPosition);

                    ChecklistStorageMemory.TryAdd(identifier, currentStorage);
                    return currentStorage;
                }

                return null;
            }
        }

        /// <summary>
        /// Used only on unloading stations, to hide codes already marked with the error status in
        /// the matching loading position.
        /// </summary>
        private IPosition AssociatedLoadingPosition { get; set; }

        /// <summary>
        /// Null when Position is null. Otherwise it follows Station, Tour and Vehicle without null
        /// checks.
        /// </summary>
        private IInTouchConfiguration ClientConfiguration => Position?.Station.Tour.Vehicle.Configuration;

        /// <summary>
        /// Status number of the first loading configuration entry of type Ssccs, or null when there
        /// is none.
        /// </summary>
        private int? ErrorCode => ClientConfiguration?.SsccLoadingConfiguration?.FirstOrDefault(c => c.ScanType == SsccConfigurationType.Ssccs)?.SsccStatusNumber;

        /// <inheritdoc/>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Data that is not an IPosition becomes null, which the setter ignores.
            Position = data as IPosition;

            // Must run after Position is set, because it reads the checklist number and
            // OpenChecklistInSeparateDialog derived there.
            this.ChecklistViewModel = await GetChecklistViewModelAsync();
            await this.RefreshSsccsAsync();
        }

        /// <summary>
        /// Resets every checklist cache.
        /// </summary>
        public void ResetChecklistCache()
        {
            // The current ChecklistViewModel stays assigned; the next UpdateAsync misses the cache
            // and disposes it through DisposeChecklist before creating a new one.
            ChecklistStorageMemory.Clear();
            ChecklistViewModelMemory.Clear();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here without unsubscribing again.
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Detaches from the context so the context no longer calls back into this disposed
                // instance.
                this.ViewModelContext.ScanningStateChanged -= OnScanningStateChanged;
                this.ViewModelContext.MessageBus.Unsubscribe(
                    this.ViewModelContext.MessageBus,
                    "OptionalSsccViewUnloadingChanged");
                DisposeChecklist();
            }

            base.Dispose(disposing);
        }

        private void DisposeChecklist()
        {
            this.ChecklistViewModel.DisposeSafely();
            this.ChecklistViewModel = null;
        }

        private async Task RefreshSsccsAsync()
        {
            // Nothing is changed while no position has been set.
            if (!(Position is IPosition position))
            {
                return;
            }

            var currentType = position.Station.Type;

            // The shortened view needs an unloading station, the configuration switch and a stored
            // app preference flag that defaults to false.
            this.OptionalSsccViewActive = currentType == StationType.Unloading
                && this.ClientConfiguration?.OptionalSsccViewUnloading == true
                && AppPreferences.Get("19FDB406-931B8125-94EE-4EB4-A392-9867538040DB", false);

            // This reads the provider's current configuration, not the vehicle configuration
            // behind ClientConfiguration.
            var isSsccConfigurationActive = this.ViewModelContext.ConfigurationProvider?.Configuration.IsSsccConfigurationActive(currentType) == true;
            var loadingConfiguration = isSsccConfigurationActive
                ? this.ViewModelContext.ConfigurationProvider?.Configuration?.SsccLoadingConfiguration
                : null;
            var unloadingConfiguration = isSsccConfigurationActive
                ? this.ViewModelContext.ConfigurationProvider?.Configuration?.SsccUnloadingConfiguration
                : null;

            // Every station type other than Loading uses the unloading configuration.
            var currentConfiguration = currentType == StationType.Loading
                ? loadingConfiguration
                : unloadingConfiguration;

            // Counts are taken before the update, so extra change notifications are raised only
            // when an item count changes.
            var beforeCodeAmount = this.Codes.Count;
            var beforeOversAmount = this.Overs.Count;

            // Without an active configuration for this station type, both lists are emptied on the
            // main thread and nothing else is shown.
            if (!isSsccConfigurationActive || currentConfiguration == null)
            {
                await DeviceEx.InvokeOnMainThreadAsync(
                    () =>
                    {
                        this.Codes.Clear();
                        this.Overs.Clear();
                        this.HasSsccs = false;
                    },
                    false);

                return;
            }

            // Works on a copy, so sorting and filtering leave the position's own SSCC collection
            // unchanged.
            ICollection<ISscc> displayedSsccs = position.SsccCodes?.ToList() ?? new List<ISscc>();

            if (this.OptionalSsccViewActive)
            {
                // Only the shortened view sorts by code; otherwise the position's order is kept.
                displayedSsccs = displayedSsccs.OrderBy(c => c.Code).ToList();
            }

            // Falls back to -1 when no overs entry exists. For example, with an overs status of 5,
            // an SSCC with status 5 goes to overs and one with status 3 or no status goes to
            // codes.
            var overStatus = currentConfiguration.FirstOrDefault(c => c.ScanType == SsccConfigurationType.Overs)?.SsccStatusNumber ?? -1;
            var codes = displayedSsccs.Where(
                                s => s != null && s.Status != overStatus)
                                .Where(s => (currentType == StationType.Loading
                                && s.ExtraInfo?.SsccLinesLoading?.Any() == true)
                                || (currentType == StationType.Unloading
                                && s.ExtraInfo?.SsccLinesUnloading?.Any() == true))
                                .ToList();
            // Neither list contains null entries. Both lists keep only SSCCs that have lines for
            // the current station type.
            var overs = displayedSsccs.Where(
                s => s != null && s.Status == overStatus)
                .Where(s => (currentType == StationType.Loading
                && s.ExtraInfo?.SsccLinesLoading?.Any() == true)
                || (currentType == StationType.Unloading
                && s.ExtraInfo?.SsccLinesUnloading?.Any() == true))
                .ToList();

            var associatedLoadingPosition = this.AssociatedLoadingPosition;
            var errorCode = this.ErrorCode;

            // On unloading, a code with no status is hidden when the same code carries the error
            // status in the associated loading position. For example, loading "A" with the error
            // status hides unloading "A" with no status, but not "A" with status 2.
            if (position.Station.Type == StationType.Unloading
                && associatedLoadingPosition != null
                && errorCode != null
                && codes.Any())
            {
                foreach (var ssccWithError in associatedLoadingPosition.SsccCodes?
                    .Where(s => s.Status == errorCode)
                    .Select(s => s.Code) ?? Enumerable.Empty<string>())
                {
                    codes.RemoveAll(s => s.Status == null && s.Code == ssccWithError);
                }
            }

            var codesAreTheSame = await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(
                this.Codes,
                codes);

            await this.Codes.UpdateAsync(codesAreTheSame);
            var oversAreTheSame = await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(
                this.Overs,
                overs);
            await this.Overs.UpdateAsync(oversAreTheSame);
            // True when either list has at least one entry after the update.
            this.HasSsccs = this.Codes.Any() || this.Overs.Any();

            // Also announces the collection property itself when its size changed, in addition to
            // the collection's own notifications.
            if (beforeCodeAmount != this.Codes.Count)
            {
                this.OnPropertyChanged(nameof(this.Codes));
            }

            if (beforeOversAmount != this.Overs.Count)
            {
                this.OnPropertyChanged(nameof(this.Overs));
            }
        }

        private long GetChecklistNumber()
        {
            // Returns 0 when there is no position or station. Callers treat 0 as meaning there is
            // no checklist.
            if (Position?.Station is not IStation station)
            {
                return 0;
            }

            var configurationType = station.ConfigurationType;
            var stationType = station.Type;
            var stationConfiguration = this.ViewModelContext.ConfigurationProvider.GetStationConfiguration(configurationType);

            var number = 0L;
            if (stationConfiguration is not null)
            {
                // Station types other than Loading and Unloading keep 0, so they never get a
                // checklist.
                switch (stationType)
                {
                    case StationType.Loading:
                        number = stationConfiguration.LoadingItemsChecklistNumber;
                        break;
                    case StationType.Unloading:
                        number = stationConfiguration.UnloadingItemsChecklistNumber;
                        break;
                }
            }

            return number;
        }

        private async Task<IChecklistViewModel> GetChecklistViewModelAsync()
        {
            // The result is null when there is no checklist number above zero; the caller then
            // assigns null to ChecklistViewModel.
            var currentChecklistNumber = this.GetChecklistNumber();
            if (currentChecklistNumber > 0)
            {
                var key = this.GetChecklistIdentifier(currentChecklistNumber);

                // The same station, item and checklist number reuse the existing view model
                // without updating it again.
                if (this.ChecklistViewModelMemory.TryGetValue(key, out var currentChecklistViewModel))
                {
                    return currentChecklistViewModel;
                }

                // The old view model is disposed before the cache is cleared, so the replaced
                // instance is released.
                this.DisposeChecklist();
                this.ChecklistViewModelMemory.Clear();

                currentChecklistViewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistViewModel>(
                    data: default,
                    autoUpdate: true);
                // Passes the position, whether to show the checklist inline and whether it opens
                // in a dialog; the first two flags are always opposites.
                await currentChecklistViewModel.UpdateAsync((
                    this.Position,
                    !this.OpenChecklistInSeparateDialog,
                    this.OpenChecklistInSeparateDialog));

                this.ChecklistViewModelMemory.TryAdd(key, currentChecklistViewModel);

                return currentChecklistViewModel;
            }

            return null;
        }

        private string GetChecklistIdentifier(long checklistNumber)
        {
            // For example, station "S1", item guid g and number 7 give "S1-g-7"; missing parts
            // become empty text.
            return $"{this.Position?.Station?.Id}-{this.Position?.ItemGuid}-{checklistNumber}";
        }

        private async Task ExecuteToggleAddingOversCommandAsync()
        {
            // Entering overs mode binds the scanner to this position before showing the scanning
            // modal; leaving it clears that binding and removes the state.
            if (!ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.Overs))
            {
                ViewModelContext.BarcodeCollector.CurrentPosition = this.Position;
                ViewModelContext.BarcodeCollector.AddState(ScanningStates.Overs);

                await ViewModelContext.NavigationService.ShowScanningModalAsync();
            }
            else
            {
                ViewModelContext.BarcodeCollector.CurrentPosition = null;
                ViewModelContext.BarcodeCollector.RemoveState(ScanningStates.Overs);
            }
        }

        private void OnScanningStateChanged(object sender, ValueEventArgs<ScanningStates> args)
        {
            // Both properties read the overs scanning state, so both are announced on any state
            // change.
            this.OnPropertyChanged(nameof(this.IsAddingOvers));
            this.OnPropertyChanged(nameof(this.IsEditAllowed));
        }

        private async Task ExecuteShowEditCommandAsync()
        {
            // Both entries are always offered; each one runs the matching command with the chosen
            // item.
            var actions = new List<ActionSheetItem<IPositionViewModel>>
            {
                new ActionSheetItem<IPositionViewModel>(
                    Strings.Functions_Edit_Position,
                    s => true,
                    a => this.EditCommand.Execute(a)),
                new ActionSheetItem<IPositionViewModel>(
                    Strings.Functions_Remove_Position,
                    s => true,
                    a => this.RemoveCommand.Execute(a))
            };

            var action = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(
                Strings.Edit_Position_Functions,
                actions,
                showCancelButton: true,
                converterFunction: a => a.Caption);

            // The result is null when the dialog is cancelled, so nothing runs; otherwise the
            // chosen action gets this view model.
            action?.Action.Invoke(this);
        }

        private async Task ExecuteRemoveCommandAsync()
        {
            // The position is deleted only after the user confirms.
            if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(
                Strings.Dialog_Delete_Position_Caption,
                Strings.Dialog_Delete_Position_Message))
            {
                await this.ViewModelContext.TourDataRepository.DeleteOrderItemAsync(this.Position);
            }
        }

        private async Task ExecuteEditCommandAsync()
        {
            await this.ViewModelContext.NavigationService.ShowOrderItemDialogAsync(this.Position);
        }

        private async Task ExecuteOpenChecklistCommandAsync()
        {
            await this.ViewModelContext.NavigationService.ShowChecklistAsync(this.Position);
            // Announced after the dialog returns, because the checklist answers may have changed
            // its validity.
            this.OnPropertyChanged(nameof(this.IsChecklistValid));
        }

        private void OnOptionalSsccViewUnloadingChanged()
        {
            // Uses the same rule as RefreshSsccsAsync but leaves the SSCC lists in their current
            // order.
            this.OptionalSsccViewActive = this.Position?.Station?.Type == StationType.Unloading
                && this.ClientConfiguration?.OptionalSsccViewUnloading == true
                && AppPreferences.Get("19FDB406-931B8125-94EE-4EB4-A392-9867538040DB", false);
        }
    }
}
