using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Xamarin.Essentials;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public partial class TourDetailsViewModel : ConnectionAwareViewModel, ITourDetailsViewModel
    {
        /// <summary>
        /// Preference key under which the hidden/shown choice for finished stops is stored;
        /// changing it loses every driver's saved choice.
        /// </summary>
        private const string HideFinishedStationsKey = "19FDB406-72A287F4-E50D-4915-A1C2-0888EACE06F2";

        private ITour tour;
        private bool masterDetailsMode;
        private IStopListElementViewModel selectedItem;

        private bool isRejectAcceptVisible;
        private bool isResetVisible;
        private bool isTourStartVisible;
        private bool isTourEndVisible;
        private bool isStationsReorderAllowed;
        private bool editMode;
        private string editModeToolbarItemText;
        private bool showFinishedStation;
        private IStopDetailsViewModel activeStopViewModel;

        public TourDetailsViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            Stops = new SmartObservableCollection<IStopListElementViewModel>();
            Stops.OrderChanged += OnOrderChanged;

            TourRejectAcceptCommand = new CustomCommand(ExecuteTourRejectAcceptCommandAsync);
            TourResetCommand = new CustomCommand(ExecuteTourResetCommandAsync);
            TourStartEndCommand = new CustomCommand(ExecuteTourStartEndCommandAsync);
            EditingCommand = new CustomCommand(ExecuteEditingCommand, CanExecuteEditingCommand);
            ToggleFinishedStationsCommand = new CustomCommand(ExecuteToggleFinishedStationsCommandAsync, CanExecuteToggleFinishedStationsCommand);
            ConfirmEditCommand = new CustomCommand(ExecuteConfirmEditCommandAsync, CanExecuteConfirmEditCommand);
            CancelEditCommand = new CustomCommand(ExecuteCancelEditCommand, CanExecuteCancelEditCommand);

            ViewModelContext.ScanningStateChanged += OnScanningStateChanged;
        }

        #region Public Properties

        public SmartObservableCollection<IStopListElementViewModel> Stops { get; private set; }

        public ICustomCommand TourRejectAcceptCommand { get; }

        public ICustomCommand TourResetCommand { get; }

        public ICustomCommand TourStartEndCommand { get; }

        public ICustomCommand EditingCommand { get; }

        public ICustomCommand ToggleFinishedStationsCommand { get; }

        public ICustomCommand ConfirmEditCommand { get; }

        public ICustomCommand CancelEditCommand { get; }

        public IInTouchConfiguration ClientConfiguration => Tour?.Vehicle.Configuration;

        public bool IsRejectAcceptVisible
        {
            get => isRejectAcceptVisible && IsEnabled;

            private set => SetValue(ref isRejectAcceptVisible, value);
        }

        public bool IsResetVisible
        {
            get => isResetVisible && IsEnabled;

            private set => SetValue(ref isResetVisible, value);
        }

        public bool IsTourStartVisible
        {
            get => isTourStartVisible && IsEnabled;

            private set => SetValue(ref isTourStartVisible, value);
        }

        public bool IsTourEndVisible
        {
            get => isTourEndVisible && IsEnabled;

            private set => SetValue(ref isTourEndVisible, value);
        }

        /// <summary>
        /// IStopDetailsViewModel to be shown on the right hand side of the <see cref="Pelbevio.InTouch.XForms.Views.Screens.TourDetailsGridView">Tour View</see> (MasterDetail View).
        /// </summary>
        /// <value><c>null</c>, if there is no Stop in this Tour.</value>
        public IStopDetailsViewModel ActiveStopViewModel
        {
            get => activeStopViewModel;
            private set => SetValue(ref activeStopViewModel, value);
        }

        /// <summary>
        /// Indicates if "left hand side" (where Stops are displayed) should be in "mini mode".
        /// </summary>
        /// <remarks>
        /// When "mini mode" of "left hand side" Stop are displayed in a simple single column list only showing their Reference.
        ///
        /// When not in "mini mode" Stop details cannot be displayed on the right hand side.
        /// </remarks>
        public bool MasterDetailsMode
        {
            get => masterDetailsMode;
            set
            {
                // Runs even when the value is unchanged if ActiveStopViewModel disagrees with the
                // mode, so a repeated set can repair a stale right hand side.
                if (masterDetailsMode != value || (value && ActiveStopViewModel == null) || (!value && ActiveStopViewModel != null))
                {
                    SetValue(ref masterDetailsMode, value);

                    // Leaving or entering the split layout always abandons a pending reorder, so
                    // EditMode never survives a layout change.
                    CancelEditCommand.Execute(null);

                    if (masterDetailsMode)
                    {
                        // SelectedItem must be set after masterDetailsMode, because its setter
                        // drops the value to null when the mode is off.
                        SelectedItem = Stops?.FirstOrDefault();

                        // Deferred to the main thread because ActiveStopViewModel is bound to the
                        // UI; the grid item is told it is shown only after it becomes active.
                        DeviceEx.InvokeOnMainThreadAsync(() =>
                        {
                            RefreshActiveStopViewModel();
                            (GridItem as IScreenVisibilityAware)?.OnShow();
                        });
                    }
                    else
                    {
                        // Clears the highlight on the old item; ActiveStopViewModel becomes null
                        // in the deferred refresh below.
                        SelectedItem = null;

                        DeviceEx.InvokeOnMainThreadAsync(() =>
                        {
                            RefreshActiveStopViewModel();
                            (GridItem as IScreenVisibilityAware)?.OnHide();
                        });
                    }
                }
            }
        }

        public ITour Tour
        {
            get => tour;
            set
            {
                // A null tour is ignored, so the previous tour and its button states stay in
                // place.
                if (value == null)
                {
                    return;
                }

                Log.Debug($"Tour Id {value.Id} {value.CarloTourNr} Status {value.Status}");

                SetValue(ref tour, value);

                // Without a configuration all button flags keep their old values and the stop list
                // is not refilled.
                var configuration = ClientConfiguration;

                if (configuration == null)
                {
                    return;
                }

                var status = tour.Status;

                // checking the current status is better than checking only explicit tour.Status == TourStatus.SemiConfirmed
                // when someone restarts the App while Tour is still in state TourStatus.SemiConfirmed
                var isTourStarted = ViewModelContext.TourDataRepository?.AccessTourData()?.Any(t => t.Status == TourStatus.Active) ?? false;

                // A stored custom order is used only while it still matches this tour; otherwise
                // the tour's own station order applies.
                UseCustomOrder = this.ViewModelContext.TourDataRepository?.GetTourStorage(tour.Id).IsStoredTourOrderStillValid(value) ?? false;

                switch (status)
                {
                    case TourStatus.Planned:
                    case TourStatus.Confirmed:
                    case TourStatus.Completed:
                    case TourStatus.Damaged:
                        // Accept/Decline appears only for not yet accepted states, and only when
                        // the configuration forces an explicit accept.
                        IsRejectAcceptVisible = configuration.ForceTourAccept;
                        break;

                    default:
                        IsRejectAcceptVisible = false;
                        break;
                }

                if (status == TourStatus.Active)
                {
                    //When there is an Active tour the TourList is filtered to the active tour(!)
                    //This means the Reset button is only showed on this single tour
                    IsResetVisible = configuration.TourResetEnabled;
                }
                else
                {
                    IsResetVisible = false;
                }

                //Tour Start button is currently visible in three situations
                //1. If we are forcing tours to accept, having the single Tour Start button here in this screen could confuse the user.
                //Better show the Tour Start Button only after the Tour was Accepted
                //2. if ActivateTour is false, we are in manual start mode, this means the wording will be something like Done instead of Start
                //3. Only start one tour, means the trip must be finished first. Otherwise there are to many Active Tours the barcode scanner cannot distinguish on set barcodes corretly
                switch (status)
                {
                    case TourStatus.SemiConfirmed:
                        // With ActivateTour on, only one tour may be Active, so Start is hidden
                        // while any tour is Active; without it the button is always offered.
                        IsTourStartVisible = configuration.ActivateTour ? !isTourStarted : true;
                        break;

                    case TourStatus.Planned:
                    case TourStatus.Confirmed:
                    case TourStatus.Completed:
                    case TourStatus.Damaged:
                        // Same one-active-tour rule, but hidden entirely while accepting is
                        // forced, because the tour must first reach SemiConfirmed.
                        IsTourStartVisible = !configuration.ForceTourAccept && (!configuration.ActivateTour || !isTourStarted);
                        break;

                    default:
                        IsTourStartVisible = false;
                        break;
                }

                //Tour End button for every active tour it it is setuped to show in when not all stations are confirmed
                //Or All stations are confirmed
                if (status == TourStatus.Active)
                {
                    // Finish is offered for an incomplete tour only when the configuration allows
                    // it.
                    IsTourEndVisible = configuration.TourIncompleteFinishEnabled || ViewModelContext.StationStatusHelper.AllStationsComplete(tour);
                }
                else
                {
                    IsTourEndVisible = false;
                }

                // Must run last so the list is built with the UseCustomOrder value computed above.
                FillStopList();
            }
        }

        public bool IsStationsReorderAllowed
        {
            get => isStationsReorderAllowed;
            private set
            {
                if (isStationsReorderAllowed != value)
                {
                    SetValue(ref isStationsReorderAllowed, value);

                    if (isStationsReorderAllowed)
                    {
                        EditModeToolbarItemText = Strings.StationList_Order_Edit;
                    }
                    else
                    {
                        // An empty caption hides the edit toolbar item when reordering is not
                        // allowed.
                        EditModeToolbarItemText = string.Empty;
                    }
                }
            }
        }

        public bool EditMode
        {
            get => editMode;
            private set
            {
                if (editMode != value)
                {
                    SetValue(ref editMode, value);

                    // Disabling the view model also hides the Accept, Reset, Start, End and
                    // finished-stop controls, since their getters AND with IsEnabled.
                    IsEnabled = !editMode;
                    GridItem.IsEnabled = IsEnabled;

                    if (editMode)
                    {
                        EditModeToolbarItemText = Strings.StationList_Order_Done;

                        // Batching holds back UI updates while stops are dragged; BatchCommit in
                        // the else branch must pair with this call.
                        BatchBegin();
                        GridItem.BatchBegin();
                    }
                    else
                    {
                        EditModeToolbarItemText = Strings.StationList_Order_Edit;

                        // Leaving edit mode pushes repository changes so a saved order is applied.
                        this.ViewModelContext.TourDataRepository.TriggerChangesAsync(true);

                        BatchCommit();
                        GridItem.BatchCommit();
                    }
                }
            }
        }

        public bool ShowFinishedStation
        {
            get => showFinishedStation && IsEnabled;

            private set => SetValue(ref showFinishedStation, value);
        }

        public string EditModeToolbarItemText
        {
            get => editModeToolbarItemText;
            private set => SetValue(ref editModeToolbarItemText, value);
        }

        #endregion Public Properties

        #region private Properties

        private IStopListElementViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem != value)
                {
                    // first unselect the old item
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = false;
                    }

                    // then select the new item but only in MasterDetailsMode
                    SetValue(ref selectedItem, MasterDetailsMode ? value : null);
                }

                // Runs even when the item is unchanged, so re-selecting the same stop reloads its
                // details.
                if (MasterDetailsMode && selectedItem != null)
                {
                    // update SelectedItem property and the new item
                    selectedItem.IsSelected = true;
                    // Loads the details off the UI thread; the call is not awaited.
                    DeviceEx.InvokeInBackgroundAsync(() => GridItem?.UpdateAsync(selectedItem.Stop));
                }
            }
        }

        private IStopDetailsViewModel GridItem => ViewModelContext.ViewModelFactory.StopDetailsViewModel;

        private bool UseCustomOrder { get; set; }

        #endregion private Properties

        #region public Methods

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            if (data is ITour tourData)
            {
                this.Tour = tourData;
            }
            else if (data != null)
            {
                // Any non-tour data is taken to be a tour id; a non-int value throws an
                // InvalidCastException. An unknown id yields null, which the Tour setter ignores.
                this.Tour = this.ViewModelContext.TourDataRepository.AccessTourData()?.FirstOrDefault(t => t.Id == (int)data);
            }
        }

        /// <summary>
        /// Navigate to <see cref="IStopDetailsViewModel"> if not in MasterDetailsMode otherwise just update grid item.</see>
        ///
        /// If tour is in Edit-Mode navigation is disabled.
        ///
        /// Typically called from Tour RecyclerView item selection.
        /// </summary>
        /// <param name="stopViewModel">Contains navigation details.</param>
        public void NavigateToStop(IStopListElementViewModel stopViewModel)
        {
            // While reordering, a tap must not open or change the details.
            if (EditMode)
            {
                // prevent details navigation if in edit-mode
                return;
            }

            if (stopViewModel?.Stop != null && !masterDetailsMode)
            {
                // in "full-screen" mode navigate to IStopDetailsViewModel
                this.ViewModelContext.NavigationService.StopAsync(stopViewModel.Stop);
            }
            else
            {
                // but in MasterDetailsMode just update the right hand side IStopDetailsViewModel UI
                SelectedItem = stopViewModel;
            }
        }

        public override void OnShow()
        {
            // Guards against a second OnShow, which would repeat the status change and the OnShow
            // of the grid item.
            if (IsVisible)
            {
                return;
            }
            base.OnShow();

            Title = ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.SSCC) ? Strings.StationDetail_AddSscc_Title : Strings.StationList_Label;

            Log.Debug($"OnShow tour {tour.CarloTourNr} status {tour.Status} NeedsConfirmation {tour.NeedsConfirmation}");

            // Opening a Planned or Completed tour marks it Confirmed; the task is not awaited.
            if ((Tour.Status == TourStatus.Planned) || (Tour.Status == TourStatus.Completed))
            {
                SetTourStatusAsync(TourStatus.Confirmed);
            }

            (GridItem as IScreenVisibilityAware)?.OnShow();

            // A reorder left open from an earlier visit is discarded.
            CancelEditCommand.Execute(null);
        }

        public override void OnHide()
        {
            // Mirrors the OnShow guard so the grid item is hidden only once.
            if (!IsVisible)
            {
                return;
            }

            (GridItem as IScreenVisibilityAware)?.OnHide();

            CancelEditCommand.Execute(null);

            base.OnHide();
        }

        #endregion public Methods

        #region protected Methods

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                ViewModelContext.ScanningStateChanged -= OnScanningStateChanged;

                if (Stops != null)
                {
                    // Unsubscribes before clearing so clearing the list does not raise order
                    // handlers on a disposed instance.
                    Stops.OrderChanged -= OnOrderChanged;
                }
                Stops?.Clear();
                Stops = null;
            }
            base.Dispose(disposing);
        }

        protected override async Task RefreshViewModelAsync()
        {
            var configuration = ClientConfiguration;

            if (configuration == null)
            {
                return;
            }

            //because this is the Master / Overview
            //When we get or data we try to update tour
            //then we try to update the detail but the list may have already cut off the connection to this data, because it may not be valid any more
            //To Prevent crashing or doing gibberish, close the Details View and Navigate back to Stationlist
            var tourUpdated = this.ViewModelContext.TourDataRepository.AccessTourData()?.FirstOrDefault(t => t.Id == tour.Id);

            // The tour is gone from the repository, for example after a sync, so the screen leaves
            // instead of showing stale stops.
            if (tourUpdated == null)
            {
                // navigate back to TourListView
                await DeviceEx.InvokeOnMainThreadAsync(() =>
                {
                    this.ViewModelContext.NavigationService.BackAsync();
                });
            }
            else
            {
                // set Tour and then update View / ViewModel properties
                Tour = tourUpdated;
            }

            // Reordering needs both configuration switches.
            IsStationsReorderAllowed = configuration.TourOrderCanChange && configuration.StationsCanReorder;
            ShowFinishedStation = configuration.ShowFinishedStation;
        }

        #endregion protected Methods

        #region private Methods

        private static bool IsChecklistConfirmedAndValid(IChecklistStorage checklistStorage)
        {
            if (checklistStorage == null)
            {
                // no checklist required so it is confirmed and valid by default
                return true;
            }

            // a checklist is required, let's check back if it was confirmed and if the entered values are valid, then you are done
            return checklistStorage.Confirmed && checklistStorage.Valid;
        }

        private async void FillStopList()
        {
            var tour = Tour;
            var stops = Stops;

            // Stops is null after Dispose; the call then does nothing.
            if (tour != null && stops != null)
            {
                // The hide-finished preference is read for every station; the default is false, so
                // all stations are shown.
                var visibleStops = tour.Stations.Where(s => this.ViewModelContext.StationStatusHelper.IsVisible(s, AppPreferences.Get(HideFinishedStationsKey, false)));

                if (UseCustomOrder)
                {
                    var tourStorage = this.ViewModelContext.TourDataRepository.GetTourStorage(tour.Id);
                    // Sorts by the position in local storage; this applies only when
                    // UseCustomOrder confirmed the stored order is valid.
                    visibleStops = visibleStops.OrderBy(tourStorage.GetStationOrder);
                }

                // Existing row view models are reused where possible instead of rebuilding the
                // whole list.
                var itemViewModels = await ViewModelContext.ViewModelFactory
                    .CreateOrUpdateViewModelsAsync(stops.ToList(), visibleStops, true);

                await stops.UpdateAsync(itemViewModels, false);

                IStopListElementViewModel newSelectedItem = null;
                if (this.SelectedItem != null)
                {
                    // Matches on Stop.Id because the rows may be new instances after the update;
                    // if the stop was filtered out, the first stop is selected.
                    newSelectedItem = stops.FirstOrDefault(s => this.SelectedItem.Stop.Id == s.Stop.Id);
                }
                this.SelectedItem = newSelectedItem ?? stops.FirstOrDefault();
                RefreshActiveStopViewModel();
            }
        }

        private void RefreshActiveStopViewModel()
        {
            //Used by the TourDetailsView to show the single StopDetailsView on the right side
            //If MasterDetailsMode is true, we show on the right side the Details for the first( or selected) Stop
            ActiveStopViewModel = MasterDetailsMode && (Stops?.Any() ?? false) ? GridItem : null;
        }

        private async Task ExecuteTourRejectAcceptCommandAsync(object commandParameter)
        {
            // true or a missing parameter: true accepts; false or a non-bool value goes to
            // decline.
            if ((commandParameter as bool?).GetValueOrDefault())
            {
                await SetTourStatusAsync(TourStatus.SemiConfirmed);
            }
            else
            {
                //To accidently decline a tour is a rather common problem which can lead do a lot of trouble behind the scenes.
                //So we ask them twice
                if (await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_DeclineTourMessage_Caption, Strings.Dialog_DeclineTourMessage_Text))
                {
                    await SetTourStatusAsync(TourStatus.Declined);
                }
            }
        }

        private async Task ExecuteTourResetCommandAsync()
        {
            if (await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_ResetTourMessage_Caption, Strings.Dialog_ResetTourMessage_Text))
            {
                // A reset sets the tour to Damaged, and only after a confirmation.
                await SetTourStatusAsync(TourStatus.Damaged);
            }
        }

        private async Task ExecuteTourStartEndCommandAsync(object commandParameter)
        {
            if ((commandParameter as bool?).GetValueOrDefault())
            {
                await StartTour();
            }
            else {
                await FinishTour();
            }
        }

        private async Task ExecuteToggleFinishedStationsCommandAsync()
        {
            var checkedIconUnicode = "\u2713";

            var areFinishedStationsHidden = AppPreferences.Get(HideFinishedStationsKey, false);

            // The check mark goes on the option that is currently active.
            var showFinishedStationCaption = !AppPreferences.Get(HideFinishedStationsKey, false) ? checkedIconUnicode + " " + Strings.Functions_Show_All_Stations : Strings.Functions_Show_All_Stations;
            var hideFinishedStationCaption = !AppPreferences.Get(HideFinishedStationsKey, false) ? Strings.Functions_Show_Open_Stations : checkedIconUnicode + " " + Strings.Functions_Show_Open_Stations;

            var showFinishedStationItem = new ActionSheetItem<ITourDetailsViewModel>(showFinishedStationCaption, t => true, t => AppPreferences.Save(HideFinishedStationsKey, false));
            var hideFinishedStationItem = new ActionSheetItem<ITourDetailsViewModel>(hideFinishedStationCaption, t => true, t => AppPreferences.Save(HideFinishedStationsKey, true));

            var selected = await ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(string.Empty, new List<ActionSheetItem<ITourDetailsViewModel>>() { showFinishedStationItem, hideFinishedStationItem }, false, a => a.Caption);

            // A cancelled dialog returns null and leaves the preference unchanged.
            selected?.Action?.Invoke(this);

            // if they are now not the same anymore we refresh view, otherwise it takes to much time to go through all items
            if (areFinishedStationsHidden != AppPreferences.Get(HideFinishedStationsKey, false))
            {
                // Rebuilds the list only if the choice changed.
                await DeviceEx.InvokeInBackgroundAsync(FillStopList);
            }
        }

        private bool CanExecuteToggleFinishedStationsCommand() => ShowFinishedStation;

        /// <summary>
        /// Switch EditMode on by triggering action "beginning the order edit".
        /// </summary>
        private void ExecuteEditingCommand() => EditMode = true;

        private bool CanExecuteEditingCommand() => IsStationsReorderAllowed && !EditMode;

        private async Task ExecuteConfirmEditCommandAsync()
        {
            // Nothing is saved when no row moved; edit mode is still left.
            if (Stops?.HasOrderChanges ?? false)
            {
                var firstStation = Stops?.FirstOrDefault()?.Stop;

                // The first stop identifies the tour storage; if it is not an IStation, the order
                // is neither saved nor undone.
                if (firstStation is IStation station)
                {
                    var tourStorage = this.ViewModelContext.TourDataRepository.GetTourStorage(station);
                    var orderSaved = tourStorage.SetStationOrder(Stops.Select(s => s.Stop));
                    if (orderSaved)
                    {
                        // apply data on tour to ensure it is not modified anymore when it is synchronized to Live!
                        await tourStorage.SaveAsync();
                        Stops?.ClearMoveHistory();
                    }
                    else
                    {
                        // A rejected order restores the list to the order it had before editing.
                        Stops?.UndoAll();
                    }
                }
            }

            // disable button is done in EditMode setter
            EditMode = false;
        }

        private bool CanExecuteConfirmEditCommand() => EditMode;

        /// <summary>
        /// Puts the stops back in the order they had before editing.
        /// </summary>
        private void ExecuteCancelEditCommand()
        {
            Stops?.UndoAll();
            EditMode = false;
        }

        private bool CanExecuteCancelEditCommand() => EditMode;

        private async Task StartTour()
        {
            // A null checklist means none is required and the start goes ahead; an unconfirmed or
            // invalid checklist aborts it.
            var checklistStorage = await this.ViewModelContext.NavigationService.ShowChecklistAsync(Tour, false);
            if (!IsChecklistConfirmedAndValid(checklistStorage))
            {
                return;
            }
            await SetTourStatusAsync(TourStatus.Active);
        }

        private async Task FinishTour()
        {
            var checklistStorage = await this.ViewModelContext.NavigationService.ShowChecklistAsync(Tour, true);
            if (!IsChecklistConfirmedAndValid(checklistStorage))
            {
                return;
            }

            bool result;
            // Separate wording warns when stops are still open.
            if (ViewModelContext.StationStatusHelper.AllStationsComplete(Tour))
            {
                result = await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_FinishTourMessage_Caption, Strings.Dialog_FinishTourMessage_Text);
            }
            else
            {
                result = await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_FinishIncompleteTourMessage_Caption, Strings.Dialog_FinishIncompleteTourMessage_Text);
            }

            if (result)
            {
                // A finished tour becomes Inactive.
                await SetTourStatusAsync(TourStatus.Inactive);
            }
        }

        private Task SetTourStatusAsync(TourStatus status) => ViewModelContext.TourDataRepository.SetTourStatusAsync(Tour, status);

        /// <summary>
        /// A stop was dragged; the move stays in the list's history until the edit is confirmed or cancelled.
        /// </summary>
        private void OnOrderChanged(object sender, OrderChangedEventArgs e) => Log.Debug($"Stop moved from {e.OldIndex} to {e.NewIndex}");

        private void OnScanningStateChanged(object sender, ValueEventArgs<ScanningStates> args) => Title = ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.SSCC) ? Strings.StationDetail_AddSscc_Title : Strings.StationList_Label;

        #endregion private Methods
    }
}
