/*
 * Runs the screen where a user fills one checklist. UpdateAsync turns the navigation argument into
 * an IChecklistStorage through CheckListHelper, and InitChecklistAsync builds one item view model
 * per checklist item, in position order and linked to parent segments, then validates them. The
 * item view models hold the entered values. SaveAsync has each of them save and then saves the
 * storage, one pass at a time, and does nothing while the preventSave flag is set during rebuilds,
 * resets and deletes. Scans arriving through ScanCompleted are put into a contact or string item.
 * The done, save, delete and delete-changes commands finish through BackAsync, which can delete an
 * empty storage, unhooks scanning, navigates back and completes ResultTask with the storage.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.XForms.AppResources.Properties;
    using Pelbevio.InTouch.XForms.Contracts.Enums;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.InTouch.XForms.Utils.Input;
    using Pelbevio.InTouch.XForms.Utils.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
    using Pelbevio.InTouch.XForms.Utils.VcfParser;
    using Pelbevio.InTouch.XForms.ViewModels.Customs;
    using Pelbevio.Mobile.Contracts;
    using Xamarin.Forms;

    /// <summary>
    /// Represents the main viewmodel for working with a checklist.
    /// </summary>
    /// <seealso cref="ConnectionAwareViewModel" />
    /// <seealso cref="IChecklistViewModel" />
    /// <seealso cref="IPageHeader" />
    /// <seealso cref="IScreenVisibilityAware" />
    public class ChecklistViewModel : ConnectionAwareViewModel, IChecklistViewModel
    {
        /// <summary>
        /// Has one slot, so only one SaveAsync pass runs at a time; a second caller waits until the
        /// first releases it.
        /// </summary>
        private readonly SemaphoreSlim saveLocker;
        /// <summary>
        /// Shared parser handed to a contact item together with the scanned text when a scan is
        /// recognised as a vCard.
        /// </summary>
        private readonly VcfParser parser;
        /// <summary>
        /// Maps each item view model's Guid to that view model; refilled on every item build and
        /// used to resolve Parent links while item view models are created.
        /// </summary>
        private readonly Dictionary<string, IChecklistItemViewModel> checklistItemIdMapping;
        /// <summary>
        /// Created at the end of InitChecklistAsync and completed in BackAsync, so ResultTask is
        /// null until a checklist has been initialised.
        /// </summary>
        private TaskCompletionSource<IChecklistStorage> taskSource;
        private bool autoSave;
        private bool isValid;
        private ChecklistState currentState;
        /// <summary>
        /// Gate for OnScanCompleted: false while one scan is being handled, so scans arriving
        /// meanwhile are dropped rather than queued.
        /// </summary>
        private bool readyForScan;
        /// <summary>
        /// While true, SaveAsync returns at once; it is set around rebuilding, resetting and
        /// deleting.
        /// </summary>
        private bool preventSave;

        public ChecklistViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.saveLocker = new SemaphoreSlim(1);
            this.parser = new VcfParser();
            this.checklistItemIdMapping = new Dictionary<string, IChecklistItemViewModel>();
            this.ChecklistItemViewModels = new SmartObservableCollection<IChecklistItemViewModel>();
            this.ActionSheetItems = new List<ActionSheetItem<IChecklist>>();
            this.readyForScan = true;

            this.DoneCommand = new CustomCommand(this.ExecuteDoneCommandAsync);
            this.AbortCommand = new CustomCommand(this.ExecuteAbortCommandAsync);
            this.DeleteChangesCommand = new CustomCommand(this.ExecuteDeleteChangesCommandAsync);
            this.DeleteCommand = new CustomCommand(this.ExecuteDeleteCommandAsync);
            // A lambda is needed because ExecuteResetCommandAsync has an optional parameter, which
            // a method-group conversion to a parameterless delegate cannot use; the command
            // therefore always runs it with force false, so the user is asked to confirm.
            this.ResetCommand = new CustomCommand(() => this.ExecuteResetCommandAsync());
            this.ShowScanningCommand = new CustomCommand(this.ExecuteShowScanningCommandAsync);
            this.SaveCommand = new CustomCommand(this.ExecuteSaveCommandAsync);
        }

        /// <summary>
        /// Gets the viewmodels for the single checklist items.
        /// </summary>
        public SmartObservableCollection<IChecklistItemViewModel> ChecklistItemViewModels { get; private set; }

        /// <summary>
        /// Gets the currently selected checklist.
        /// </summary>
        public IChecklist Checklist { get; private set; }

        /// <summary>
        /// Gets the level for which the checklist is filled.
        /// </summary>
        public object Level { get; private set; }

        /// <summary>
        /// Gets the done command.
        /// </summary>
        public ICustomCommand DoneCommand { get; }

        /// <summary>
        /// Gets the abort command.
        /// </summary>
        public ICustomCommand AbortCommand { get; }

        /// <summary>
        /// Gets the delete changes command.
        /// </summary>
        public ICustomCommand DeleteChangesCommand { get; }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public ICustomCommand DeleteCommand { get; }

        /// <summary>
        /// Gets the reset command.
        /// </summary>
        public ICustomCommand ResetCommand { get; }

        /// <summary>
        /// Gets the show scanning command.
        /// </summary>
        public ICustomCommand ShowScanningCommand { get; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICustomCommand SaveCommand { get; }

        /// <summary>
        /// Gets the checklist storage.
        /// </summary>
        public IChecklistStorage ChecklistStorage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether at least one item is mandatory.
        /// </summary>
        public bool IsMandatory { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a camera scanner is available..
        /// </summary>
        public bool CameraScannerAvailable => ViewModelContext.BarcodeScannerManager.GetScanners(ScannerTypes.Camera).Any();

        /// <summary>
        /// Gets the result task used for await and counts as completed when this view model was closed.
        /// </summary>
        public Task<IChecklistStorage> ResultTask => taskSource?.Task;

        /// <summary>
        /// Gets the checklist data.
        /// </summary>
        public IEnumerable<ICheckListData> CheckListData { get; private set; }

        /// <summary>
        /// Gets or sets the last focused checklist item view model.
        /// </summary>
        public IChecklistItemViewModel LastFocusedChecklistItemViewModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current data shall be saved even when the save function was not called.
        /// </summary>
        public bool AutoSave
        {
            get => this.autoSave;
            private set => this.SetValue(ref this.autoSave, value);
        }

        /// <summary>
        /// Gets a value indicating whether the save shall be forced even when auto save is true.
        /// </summary>
        public bool ExplicitConfirm { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the checklist is valid.
        /// </summary>
        public bool IsValid
        {
            get => this.isValid;
            private set => this.SetValue(ref this.isValid, value);
        }

        /// <summary>
        /// Gets a value indicating whether the user has entered a new checklist value.
        /// </summary>
        public bool IsDirty
        {
            // True as soon as any item view model reports IsDirty; the loop stops at the first
            // dirty one, and an empty item list yields false.
            get
            {
                bool dirty = false;
                foreach (var item in this.ChecklistItemViewModels)
                {
                    dirty |= item.IsDirty;
                    if (dirty)
                    {
                        break;
                    }
                }

                return dirty;
            }
        }

        /// <summary>
        /// Gets the current state of the checklist.
        /// </summary>
        public ChecklistState CurrentState
        {
            get => this.currentState;
            set => this.SetValue(ref this.currentState, value);
        }

        /// <summary>
        /// A missing storage counts as empty.
        /// </summary>
        private bool IsEmpty => this.ChecklistStorage?.IsEmpty ?? true;

        private bool SsccConfigurationActive => this.ViewModelContext.DataRepository.Configuration?.SsccConfigurationActive ?? false;

        /// <summary>
        /// Filled by BuildActionSheetItems and offered by the abort command's choice dialog.
        /// </summary>
        private List<ActionSheetItem<IChecklist>> ActionSheetItems { get; }

        /// <inheritdoc cref="ConnectionAwareViewModel.UpdateAsync"/>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Scan mode is started unless a position tuple turns it off through its second value.
            var autoInit = true;
            IChecklistStorage checklistStorage;
            // A ready storage or a bare checklist is edited with AutoSave on; station,
            // station-and-checklist, SSCC and tour inputs leave AutoSave as it was but record the
            // owning object as Level and take its CheckListData.
            if (data is IChecklistStorage cs)
            {
                checklistStorage = cs;
                this.AutoSave = true;
            }
            else if (data is IChecklist cl)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(cl);
                this.AutoSave = true;
            }
            else if (data is IStation st)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(st);
                this.Level = st;
                this.CheckListData = st.CheckListData;
            }
            else if (data is ValueTuple<IStation, IChecklist> stcl)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(stcl.Item1, stcl.Item2);
                this.Level = stcl.Item1;
                this.CheckListData = stcl.Item1.CheckListData;
            }
            else if (data is ValueTuple<IPosition, bool, bool> pos)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(pos.Item1);
                autoInit = pos.Item2;
                this.Level = pos.Item1;
                this.CheckListData = pos.Item1.CheckListData;
                this.AutoSave = pos.Item2;
                this.ExplicitConfirm = pos.Item3;
            }
            else if (data is ValueTuple<ISscc, int> ssccTuple)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(ssccTuple.Item1, ssccTuple.Item2);
                this.Level = ssccTuple.Item1;
                this.CheckListData = ssccTuple.Item1.CheckListData;
            }
            else if (data is ValueTuple<ITour, bool> tourStopEnd)
            {
                checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(tourStopEnd.Item1, tourStopEnd.Item2);
                this.Level = tourStopEnd.Item1;
                this.CheckListData = tourStopEnd.Item1.CheckListData;
            }
            else
            {
                // Any other input leaves the current checklist untouched, because initialisation
                // is skipped below.
                checklistStorage = null;
            }

            if (checklistStorage != null)
            {
                await this.InitChecklistAsync(checklistStorage, autoInit);
            }
        }

        /// <inheritdoc cref="ConnectionAwareViewModel.CanOpen"/>
        public bool CanOpen(object data)
        {
            // Accepts the same input shapes as UpdateAsync and asks CheckListHelper for a storage
            // the same way, only to test that one can be obtained; the storage is not kept, and a
            // helper result of null makes the input unopenable.
            var checklistStorage = data as IChecklistStorage;
            if (checklistStorage == null)
            {
                if (data is IChecklist cl)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(cl);
                }
                else if (data is IStation st)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(st);
                }
                else if (data is ValueTuple<IStation, IChecklist> stcl)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(stcl.Item1, stcl.Item2);
                }
                else if (data is ValueTuple<IPosition, bool, bool> pos)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(pos.Item1);
                }
                else if (data is ValueTuple<ISscc, int> ssccTuple)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(ssccTuple.Item1, ssccTuple.Item2);
                }
                else if (data is ValueTuple<ITour, bool> tourTuple)
                {
                    checklistStorage = this.ViewModelContext.CheckListHelper.GetNewChecklistStorage(tourTuple.Item1, tourTuple.Item2);
                }
            }

            return checklistStorage != null;
        }

        /// <summary>
        /// Saves all not written data to the DB.
        /// </summary>
        /// <param name="force">Indicates, whether all checklist items are forced to save their state even when not dirty.</param>
        /// <returns>A task.</returns>
        public async Task SaveAsync(bool force = false)
        {
            // Checked before taking the lock, so a call made while preventSave is set is dropped,
            // not deferred.
            if (this.preventSave)
            {
                return;
            }

            try
            {
                await this.saveLocker.WaitAsync();

                // Runs off the UI thread: items save one after another in list order and the
                // storage saves last; force makes items save even when clean, as the done command
                // uses.
                await DeviceEx.InvokeInBackgroundAsync(async () =>
                {
                    foreach (var item in this.ChecklistItemViewModels)
                    {
                        await item.SaveAsync(force);
                    }

                    await this.ChecklistStorage.SaveAsync();
                });
            }
            finally
            {
                this.saveLocker.Release();
            }
        }

        /// <summary>
        /// Validates all checklist items.
        /// </summary>
        /// <param name="rationale">Indicates, whether the rationale should be checked or not.</param>
        public void Validate(bool rationale)
        {
            // Skipped on a disposed instance and while BackAsync has SuppressNotification set.
            if (this.IsDisposed || this.SuppressNotification)
            {
                return;
            }

            bool valid = true;

            // Stops at the first item whose Check fails, so later items are not checked in that
            // pass; with no items the checklist counts as valid.
            foreach (var item in this.ChecklistItemViewModels)
            {
                valid &= item.Check(rationale);
                if (!valid)
                {
                    break;
                }
            }

            // The result goes to the storage and to IsValid, then the save, reset and delete
            // commands re-query CanExecute.
            this.ChecklistStorage.Valid = valid;
            this.IsValid = valid;

            this.SaveCommand.ChangeCanExecute();
            this.ResetCommand.ChangeCanExecute();
            this.DeleteCommand.ChangeCanExecute();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Releases the Guid map, the item view models and the save semaphore, and drops
                // Checklist and Level.
                this.checklistItemIdMapping.Clear();

                this.ChecklistItemViewModels.DisposeSafely();
                this.saveLocker.DisposeSafely();

                this.Checklist = null;
                this.Level = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the view model 
        /// </summary>
        /// <returns>A task.</returns>
        protected override Task RefreshViewModelAsync()
        {
            // Nothing is reloaded here; the item list is rebuilt only by InitChecklistAsync.
            return Task.CompletedTask;
        }

        private async Task InitChecklistAsync(IChecklistStorage checklistStorage, bool startScanMode)
        {
            if (checklistStorage == null)
            {
                return;
            }

            // Reset to Initial for every newly opened storage; the reset command and BackAsync
            // treat Confirmed like a dirty checklist.
            this.CurrentState = ChecklistState.Initial;

            // In scan mode the barcode collector gets the Specific state and scans are routed to
            // OnScanCompleted; BackAsync removes both.
            if (startScanMode)
            {
                this.ViewModelContext.BarcodeCollector.AddState(ScanningStates.Specific);
                this.ViewModelContext.ScanCompleted += this.OnScanCompleted;
            }

            this.LastFocusedChecklistItemViewModel = null;
            // The storage has to be set before filling, because the Validate call at the end of
            // the fill writes ChecklistStorage.Valid.
            this.ChecklistStorage = checklistStorage;
            this.Checklist = checklistStorage.Checklist;
            this.IsMandatory = this.Checklist.IsMandatory;
            this.Title = this.Checklist.Designation;
            await this.FillCheckListViewModelsAsync();

            this.BuildActionSheetItems();

            // Created last, so ResultTask only becomes available once the item view models and
            // action sheet entries exist.
            this.taskSource = new TaskCompletionSource<IChecklistStorage>();
        }

        private async void OnScanCompleted(object source, ValueEventArgs<string> args)
        {
            if (this.readyForScan)
            {
                // Set this multiple enters are not a use case.
                this.readyForScan = false;
                IChecklistItemViewModel item;
                // A vCard payload goes to the last focused item if it is a contact item, otherwise
                // to the first contact item, which parses it with the shared parser.
                if (this.parser?.IsVcf(args.Value) ?? false)
                {
                    item = this.GetLastFocusedOrFirstItem<IChecklistItemContactViewModel>(c => true);
                    if (item is IChecklistItemContactViewModel civm)
                    {
                        await civm.UpdateAsync((this.parser, args.Value));
                    }
                }
                else
                {
                    // Without a usable focused item, the first string item whose Value is blank
                    // gets the scan.
                    item = this.GetLastFocusedOrFirstItem<IChecklistItemStringViewModel>(c => string.IsNullOrWhiteSpace(c.Value));
                    if (item is IChecklistItemStringViewModel sivm)
                    {
                        sivm.Value = args.Value;
                    }
                }

                // Focus only moves on when the filled item passes Check with rationale; a null
                // item or a failed check leaves focus where it is.
                if (item?.Check(true) ?? false)
                {
                    // Jump to next editable field after checking the current one.
                    if (this.GetNextFocusableItem(item) is IChecklistItemStringViewModel next)
                    {
                        // Runs on the main thread; only a string item can receive focus this way,
                        // and at the last focusable item the helper returns the item itself.
                        await DeviceEx.InvokeOnMainThreadAsync(() => next.FocusOnEntry?.Invoke(), false);
                    }
                }

                // A scan from a camera scanner also navigates back once, on the main thread.
                if (source is ICameraScanner)
                {
                    await DeviceEx.InvokeOnMainThreadAsync(() => this.ViewModelContext.NavigationService.BackAsync(), false);
                }

                // The gate reopens on the main thread only after all the steps above, so a scan
                // that arrives earlier is ignored.
                await DeviceEx.InvokeOnMainThreadAsync(() => this.readyForScan = true, false);
            }
        }

        /// <summary>
        /// The last focused item wins whenever it is of type T, without applying filter; only
        /// otherwise is the first item of type T that passes filter taken, or null if there is
        /// none.
        /// </summary>
        private T GetLastFocusedOrFirstItem<T>(Func<T, bool> filter)
            where T : class, IChecklistItemViewModel
        {
            T civm = this.LastFocusedChecklistItemViewModel as T;
            if (civm == null)
            {
                foreach (var item in this.ChecklistItemViewModels.Where(c => c is T && filter(c as T)))
                {
                    civm = item as T;

                    // First is enough.
                    break;
                }
            }

            return civm;
        }

        /// <summary>
        /// Walks the string and contact items in list order and returns the one after current. With
        /// A, B, C and current B it returns C; with current C the loop ends on C and returns C
        /// itself; if current is not among them it returns the last such item, or null when there
        /// are none.
        /// </summary>
        private IChecklistItemViewModel GetNextFocusableItem(IChecklistItemViewModel current)
        {
            if (current == null)
            {
                return null;
            }

            IChecklistItemViewModel target = null;
            bool found = false;
            foreach (var item in this.ChecklistItemViewModels.Where(c => c is IChecklistItemStringViewModel || c is IChecklistItemContactViewModel))
            {
                target = item;
                if (found)
                {
                    break;
                }

                if (item == current)
                {
                    found = true;
                }
            }

            return target;
        }

        private async Task FillCheckListViewModelsAsync()
        {
            if (this.Checklist == null)
            {
                return;
            }

            // SaveAsync does nothing while the old item view models are replaced and the new ones
            // are created and validated.
            this.preventSave = true;

            this.checklistItemIdMapping.Clear();

            // The old item view models are disposed before the collection's content is replaced
            // with the new ones.
            this.ChecklistItemViewModels.DisposeSafely();
            var vms = this.ChecklistItemViewModels;
            // Items are created in ascending Position order, which also decides which parents
            // already exist when a child is created.
            var updateData = await this.CreateCheckListItemViewModelsAsync(this.Checklist.Items.OrderBy(i => i.Position));
            await vms.UpdateAsync(updateData, false);

            // The first validation ignores rationale; the done command validates with it.
            this.Validate(false);

            this.preventSave = false;
        }

        private async Task<IEnumerable<IChecklistItemViewModel>> CreateCheckListItemViewModelsAsync(IEnumerable<IChecklistItem> items)
        {
            var result = new List<IChecklistItemViewModel>();
            if (items == null)
            {
                return result;
            }

            // Cleared again here, so Parent links resolve only to view models created earlier in
            // this same pass; a parent has to come before its children in Position order.
            this.checklistItemIdMapping.Clear();
            // Parent for items without their own ParentItemId: the most recent segment start or
            // end, reset to none by a plain segment.
            string fallbackParentId = null;
            foreach (var item in items)
            {
                IChecklistItemViewModel viewModel = null;
                // Field types not handled below leave viewModel null, and the item is skipped.
                switch (item.FieldType)
                {
                    case ChecklistFieldType.Boolean:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemBooleanViewModel>();
                        break;
                    case ChecklistFieldType.Number:
                    case ChecklistFieldType.Percentage:
                    case ChecklistFieldType.Decimal:
                    case ChecklistFieldType.TextArea:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemStringViewModel>();
                        viewModel.FieldType = item.FieldType;
                        break;
                    case ChecklistFieldType.Date:
                    case ChecklistFieldType.Time:
                    case ChecklistFieldType.DateTime:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemDateTimeViewModel>();
                        viewModel.FieldType = item.FieldType;
                        break;
                    case ChecklistFieldType.SingleSelection:
                    case ChecklistFieldType.MultiSelection:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSelectionViewModel>();
                        viewModel.FieldType = item.FieldType;
                        (viewModel as IChecklistItemSelectionViewModel).ValuesForDisplay = item.ValuesForDisplay;
                        break;
                    case ChecklistFieldType.Other:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemDocumentViewModel>();
                        break;
                    case ChecklistFieldType.Signature:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSignatureViewModel>();
                        break;
                    case ChecklistFieldType.Sketch:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSketchViewModel>();
                        break;
                    case ChecklistFieldType.SegmentStart:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSegmentViewModel>();
                        // A segment start becomes the fallback parent of the items that follow it,
                        // until the next segment start, segment end or plain segment.
                        fallbackParentId = viewModel.Guid;
                        (viewModel as IChecklistItemSegmentViewModel).ChecklistSegmentPosition = ChecklistSegmentPosition.Start;
                        break;
                    case ChecklistFieldType.SegmentEnd:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSegmentViewModel>();
                        // A segment end also becomes the fallback parent, so items after it
                        // without a ParentItemId belong to the end segment.
                        fallbackParentId = viewModel.Guid;
                        (viewModel as IChecklistItemSegmentViewModel).ChecklistSegmentPosition = ChecklistSegmentPosition.End;
                        break;
                    case ChecklistFieldType.Segment:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSegmentViewModel>();
                        // A plain segment clears the fallback, so the items that follow get a
                        // parent only through their own ParentItemId.
                        fallbackParentId = null;
                        (viewModel as IChecklistItemSegmentViewModel).ChecklistSegmentPosition = ChecklistSegmentPosition.NonConfigurable;
                        break;
                    case ChecklistFieldType.Hint:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemHintTextViewModel>();
                        break;
                    case ChecklistFieldType.EntityForm:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemContactViewModel>();
                        break;
                    case ChecklistFieldType.Group:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemGroupViewModel>();
                        break;
                    case ChecklistFieldType.EntityTable:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemSubChecklistViewModel>();
                        break;
                    case ChecklistFieldType.Tabgroup:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemTabGroupViewModel>();
                        break;
                    case ChecklistFieldType.Tab:
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemTabViewModel>();
                        break;
                    case ChecklistFieldType.Stamp:
                        // The stamp colour comes from the item's hex string, with black when that
                        // string is blank.
                        viewModel = await this.ViewModelContext.ViewModelFactory.CreateViewModelAsync<IChecklistItemStampViewModel>();
                        (viewModel as IChecklistItemStampViewModel).Sign = item.StampSign;
                        (viewModel as IChecklistItemStampViewModel).Color = string.IsNullOrWhiteSpace(item.StampColor) ? Color.Black : Color.FromHex(item.StampColor);
                        break;
                }

                if (viewModel != null)
                {
                    // All properties, Parent and Number included, are set before InitAsync runs
                    // for the item.
                    viewModel.ChecklistViewModel = this;
                    viewModel.ChecklistItem = item;
                    viewModel.IsMandatory = item.IsMandatory;
                    viewModel.Designation = new FormattedString();
                    viewModel.Designation.Spans.Add(new Span() { Text = item.Designation });

                    // Dictionary.Add throws on a repeated key, so Guids have to be unique within
                    // one pass; an item without a Guid cannot serve as a parent.
                    if (!string.IsNullOrWhiteSpace(viewModel.Guid))
                    {
                        this.checklistItemIdMapping.Add(viewModel.Guid, viewModel);
                    }

                    // Example: after a segment start with Guid S, an item with an empty
                    // ParentItemId gets parent S, and one with ParentItemId P gets P only if P was
                    // created earlier. The Guid comparison keeps a segment from becoming its own
                    // parent, since its Guid is already the fallback.
                    string parentId = !string.IsNullOrWhiteSpace(item.ParentItemId) ? item.ParentItemId : fallbackParentId;
                    if (!string.IsNullOrWhiteSpace(parentId) && viewModel.Guid != parentId && this.checklistItemIdMapping.TryGetValue(parentId, out var parentVm))
                    {
                        viewModel.Parent = parentVm;
                    }

                    // Mandatory items get a trailing asterisk coloured with the application
                    // resource Color.Negative, or white if that resource cannot be resolved.
                    if (viewModel.IsMandatory)
                    {
                        viewModel.Designation.Spans.Add(new Span()
                        {
                            Text = " *",
                            ForegroundColor = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Negative", Color.White)
                        });
                    }

                    viewModel.Number = item.Number;

                    await viewModel.InitAsync();
                    result.Add(viewModel);
                }
            }

            return result;
        }

        private void BuildActionSheetItems()
        {
            // Cleared first so repeated initialisation does not add the entries twice; each entry
            // is visible only while its command can execute and runs that command when chosen.
            this.ActionSheetItems.Clear();

            this.ActionSheetItems.Add(new ActionSheetItem<IChecklist>(Strings.Signature_Save, _ => this.SaveCommand.CanExecute(null), ((ICommand)this.SaveCommand).Execute));
            this.ActionSheetItems.Add(new ActionSheetItem<IChecklist>(Strings.Checklist_Clear, _ => this.DeleteCommand.CanExecute(null), ((ICommand)this.DeleteCommand).Execute));
            this.ActionSheetItems.Add(new ActionSheetItem<IChecklist>(Strings.Checklist_Delete_Changes, _ => this.DeleteChangesCommand.CanExecute(null), ((ICommand)this.DeleteChangesCommand).Execute));
        }

        private async Task ExecuteAbortCommandAsync()
        {
            // Availability is re-queried first, because the dialog lists only entries whose
            // command can currently execute.
            if (this.IsDirty)
            {
                this.SaveCommand.ChangeCanExecute();
                this.DeleteCommand.ChangeCanExecute();
                this.DeleteChangesCommand.ChangeCanExecute();

                var result = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(
                    Strings.Functions_Checklist,
                    this.ActionSheetItems.Where(a => a.IsVisible(this.Checklist)),
                    true,
                    a => a.Caption);

                // A null result does nothing, and the checklist stays open.
                result?.Action(this.Checklist);
            }
            else
            {
                // A clean checklist is left without asking.
                await this.BackAsync();
            }
        }

        private async Task ExecuteDoneCommandAsync()
        {
            // This validation includes the rationale check; an invalid checklist stays open, and
            // this method shows no message.
            this.Validate(true);
            if (this.IsValid)
            {
                if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_Checklist_Done_Caption, Strings.Dialog_Checklist_Done_Text))
                {
                    // Confirmed is set before the forced save, so it is written together with all
                    // items, even unchanged ones.
                    this.ChecklistStorage.Confirmed = true;
                    await this.SaveAsync(true);
                    await this.BackAsync();
                }
            }
        }

        private async Task ExecuteDeleteChangesCommandAsync()
        {
            // Temporary files of each item are removed and the storage is reloaded before leaving;
            // no save is made on this path.
            foreach (var item in this.ChecklistItemViewModels)
            {
                await item.ClearTempFilesAsync();
            }

            this.ChecklistStorage.Reload();
            await this.BackAsync();
        }

        private async Task ExecuteDeleteCommandAsync()
        {
            if (this.IsDisposed)
            {
                return;
            }

            // Saves stay blocked while the checklist is cleared; force skips the confirmation
            // dialog in the reset.
            this.preventSave = true;
            try
            {
                await this.ExecuteResetCommandAsync(true);
                await this.BackAsync();
            }
            finally
            {
                this.preventSave = false;
            }
        }

        private async Task ExecuteResetCommandAsync(bool force = false)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // Skip reset if there is no data to reset.
            if (force || this.IsDirty || this.CurrentState == ChecklistState.Confirmed)
            {
                // Blocks SaveAsync while the items and the storage are cleared.
                this.preventSave = true;
                try
                {
                    // Without force the user has to confirm; declining changes nothing.
                    if (force || await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_Checklist_Clear_Caption, Strings.Dialog_Checklist_Clear_Text))
                    {
                        // Items are cleared first, then the storage; finally every item is marked
                        // clean, so IsDirty is false afterwards.
                        await this.ClearAllChecklistItemViewModelsAsync();
                        await this.ChecklistStorage.ClearStorageAsync();
                        foreach (var item in this.ChecklistItemViewModels)
                        {
                            item.IsDirty = false;
                        }
                    }
                }
                finally
                {
                    this.preventSave = false;
                }
            }
        }

        private async Task ClearAllChecklistItemViewModelsAsync()
        {
            foreach (var item in this.ChecklistItemViewModels)
            {
                await item.ClearAsync();
            }
        }

        private async Task ExecuteSaveCommandAsync()
        {
            // Saves without force, so items save only when dirty, and Confirmed is not set.
            await this.SaveAsync();
            await this.BackAsync();
        }

        private async Task ExecuteShowScanningCommandAsync()
        {
            await this.ViewModelContext.NavigationService.ShowScanningModalAsync();
        }

        private async Task BackAsync()
        {
            try
            {
                // Turns off validation while closing; the finally block restores it, also after
                // the early return.
                this.SuppressNotification = true;
                // A finished result task means this view model was already closed, so a repeated
                // back request does nothing.
                if (this.ResultTask.IsCanceled || this.ResultTask.IsCompleted || this.ResultTask.IsFaulted)
                {
                    return;
                }

                // When there is nothing in the checklist and changes were made then delete the entry.
                if (this.IsEmpty)
                {
                    // Confirmed counts like a change here; an empty storage that was neither
                    // edited nor confirmed is left as it is.
                    if (this.IsDirty || this.CurrentState == ChecklistState.Confirmed)
                    {
                        await this.ChecklistStorage.DeleteAsync();
                    }
                }

                // Before back cleanup.
                this.ViewModelContext.BarcodeCollector.RemoveState(ScanningStates.Specific);
                // Matches the subscription made in scan mode in InitChecklistAsync.
                this.ViewModelContext.ScanCompleted -= this.OnScanCompleted;

                await this.ViewModelContext.NavigationService.BackAsync();

                // The result is set after navigating, so code awaiting ResultTask resumes once the
                // page has gone back, and it receives the storage.
                this.taskSource?.SetResult(this.ChecklistStorage);

                // Dispose all after the back.
                this.ChecklistItemViewModels.DisposeSafely();
            }
            finally
            {
                this.SuppressNotification = false;
            }
        }
    }
}
