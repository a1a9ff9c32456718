/*
 * Edits which SSCC codes belong to one master label. UpdateAsync sets the master, which lists the
 * matching codes from loading stations of active tours and starts listening for scans. A scanned
 * code is tagged with the master in memory at once and tracked in NewOnes, with its old master in
 * PreviousMasters; a removed listed code goes into Removes. Saving writes removals with a null
 * master and new codes with this master through the barcode collector, while Reject and removing a
 * new code restore the previous master. Both save and reject end in BackAsync, which clears
 * pending sets, unsubscribes, resets the collector's master state and navigates back.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Xamarin.Forms.Internals;
using XUtils = Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class MasterLabelViewModel : ViewModelBase, IMasterLabelViewModel
    {
        private string master;

        /// <summary>
        /// Codes currently shown; adds and removes here drive the list independently of NewOnes and
        /// Removes.
        /// </summary>
        public SmartObservableCollection<ISsccViewModel> Ssccs { get; } = new SmartObservableCollection<ISsccViewModel>();

        /// <summary>
        /// Codes added by scanning in this session, keyed by code; replaced with an empty
        /// dictionary whenever Master is set.
        /// </summary>
        private Dictionary<string, ISsccViewModel> NewOnes { get; set; } = new Dictionary<string, ISsccViewModel>();

        /// <summary>
        /// Listed codes removed in this session, which SaveAsync writes with a null master.
        /// </summary>
        private Dictionary<string, ISsccViewModel> Removes { get; set; } = new Dictionary<string, ISsccViewModel>();

        /// <summary>
        /// Master each newly scanned code had before it was tagged, keyed by code.
        /// </summary>
        private Dictionary<string, string> PreviousMasters { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Choices offered by CloseAsync when there are unsaved changes: reject or save.
        /// </summary>
        private List<ActionSheetItem<IMasterLabelViewModel>> ActionSheetItems { get; } = new List<ActionSheetItem<IMasterLabelViewModel>>();

        public MasterLabelViewModel(IViewModelContext viewModelContext)
                : base(viewModelContext)
        {
            SaveCommand = new CustomCommand(SaveAsync);
            ScanCommand = new CustomCommand(ScanAsync);
            CloseCommand = new CustomCommand(CloseAsync);
            RemoveCommand = new CustomCommand<ISsccViewModel>(Remove);
            RemoveAllCommand = new CustomCommand(RemoveAll);

            BuildActionSheetItems();
        }

        /// <summary>
        /// Queried on every read, so it reflects the scanners known at that moment.
        /// </summary>
        public bool CameraScannerAvailable => ViewModelContext.BarcodeScannerManager.GetScanners(ScannerTypes.Camera).Any();

        public ICustomCommand SaveCommand { get; }

        public ICustomCommand ScanCommand { get; }

        public ICustomCommand CloseCommand { get; }

        public ICustomCommand RemoveCommand { get; }

        public ICustomCommand RemoveAllCommand { get; }

        private string Master
        {
            get => master;
            set
            {
                // Unsubscribing first keeps at most one handler attached when Master is set
                // repeatedly.
                ViewModelContext.ScanCompleted -= OnScanCompleted;

                master = value;

                Title = string.Format(Strings.Master_Label_Title, value);

                // Pending changes start empty for each newly set master.
                NewOnes = new Dictionary<string, ISsccViewModel>();
                Removes = new Dictionary<string, ISsccViewModel>();

                RefreshSsccs();

                // A null or blank master shows an empty list and leaves the scan handler detached.
                if (string.IsNullOrWhiteSpace(master))
                {
                    return;
                }

                ViewModelContext.ScanCompleted += OnScanCompleted;
            }
        }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // A non-string argument becomes null through 'as', which takes the blank-master path
            // in the setter.
            Master = data as string;
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // The scan handler is detached only on managed disposal; a repeated Dispose returns
            // early above.
            if (disposing)
            {
                ViewModelContext.ScanCompleted -= OnScanCompleted;
            }

            base.Dispose(disposing);
        }

        private void BuildActionSheetItems()
        {
            ActionSheetItems.Clear();
            // Both items use s => true and so are always offered; reject ignores its argument,
            // while save passes the view model on to SaveCommand.
            ActionSheetItems.Add(new ActionSheetItem<IMasterLabelViewModel>(
                                         Strings.Master_Reject,
                                         s => true,
                                         m => RejectAsync()));
            ActionSheetItems.Add(new ActionSheetItem<IMasterLabelViewModel>(
                                         Strings.Master_Label_Save,
                                         s => true,
                                         m => SaveCommand.Execute(m)));
        }

        private async Task CloseAsync()
        {
            // With nothing pending there is nothing to confirm, so the screen closes directly.
            if (!NewOnes.Any() && !Removes.Any())
            {
                await BackAsync();
                return;
            }

            ActionSheetItem<IMasterLabelViewModel> result = await ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(
                                                               Strings.Functions_Master_Label,
                                                               ActionSheetItems,
                                                               true,
                                                               (ActionSheetItem<IMasterLabelViewModel> a) => a.Caption);

            // When no item is chosen the result is null and the screen stays open with its pending
            // changes.
            result?.Action(this);
        }

        private Task RejectAsync()
        {
            foreach (ISsccViewModel newOne in NewOnes.Values)
            {
                // Restores the master each new code had before it was tagged. Removals need no
                // undo, because Remove changed only the displayed list and not the code's master.
                newOne.Sscc.Master = PreviousMasters[newOne.Code];
            }

            return BackAsync();
        }

        private async Task ScanAsync()
        {
            // A scanned code arrives later through ScanCompleted, not as a result of this call.
            await ViewModelContext.NavigationService.ShowScanningModalAsync();
        }

        private async Task SaveAsync()
        {
            if (!NewOnes.Any() && !Removes.Any())
            {
                await BackAsync();
                return;
            }

            // Removals are written first with a null master, then new codes with the current
            // master; each call is awaited before the next.
            foreach (ISsccViewModel remove in Removes.Values)
            {
                await ViewModelContext.BarcodeCollector.SetScanStatusAsync(remove.Sscc, null, false);
            }

            foreach (ISsccViewModel newOne in NewOnes.Values)
            {
                await ViewModelContext.BarcodeCollector.SetScanStatusAsync(newOne.Sscc, Master, false);
            }

            await BackAsync();
        }

        private void RemoveAll()
        {
            // Iterates over a copy because Remove deletes from Ssccs.
            foreach (ISsccViewModel sscc in Ssccs.ToList())
            {
                Remove(sscc);
            }
        }

        private void Remove(ISsccViewModel ssccViewModel)
        {
            if (ssccViewModel == null)
            {
                return;
            }

            // Matched by code rather than by reference, so another view model for the same code is
            // removed as well.
            int index = Ssccs.IndexOf(s => s.Code == ssccViewModel.Code);
            if (index != -1)
            {
                Ssccs.RemoveAt(index);
            }

            // A code scanned in this session gets its previous master back and simply leaves the
            // pending set; a code that was already in the master is instead queued in Removes
            // until save.
            if (NewOnes.ContainsKey(ssccViewModel.Code))
            {
                NewOnes[ssccViewModel.Code].Sscc.Master = PreviousMasters[ssccViewModel.Code];
                NewOnes.Remove(ssccViewModel.Code);
            }
            else
            {
                Removes.Add(ssccViewModel.Code, ssccViewModel);
            }
        }

        private Task BackAsync()
        {
            // Pending state is cleared before navigating, so a later scan event or a reopened
            // screen starts without stale codes.
            ViewModelContext.ScanCompleted -= OnScanCompleted;

            NewOnes.Clear();
            Removes.Clear();

            ViewModelContext.BarcodeCollector.CurrentMaster = null;
            ViewModelContext.BarcodeCollector.RemoveState(ScanningStates.MasterLabel);

            return ViewModelContext.NavigationService.BackAsync();
        }

        /// <summary>
        /// Async void: the list may still be updating after the Master setter returns.
        /// </summary>
        private async void RefreshSsccs()
        {
            List<ISscc> ssccsInMaster = new List<ISscc>();

            if (!string.IsNullOrWhiteSpace(Master))
            {
                foreach (ITour tour in ViewModelContext.TourDataRepository.ActiveTours)
                {
                    // Only loading stations whose PreventScan is not true count; a null
                    // PreventScan is included because null != true holds.
                    ssccsInMaster.AddRange(tour.Stations.Where(s => s.PreventScan != true && s.Type == StationType.Loading)
                                               .SelectMany(s => s.Positions)
                                               .SelectMany(p => p.SsccCodes).Where(c => c.Master == Master));
                }
            }

            // The current items and the matching codes go to CreateOrUpdateViewModelsAsync, and
            // its result is applied to Ssccs through UpdateAsync.
            await Ssccs.UpdateAsync(await ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync<ISsccViewModel>(Ssccs, ssccsInMaster));
        }

        private void OnScanCompleted(object sender, ValueEventArgs<string> args)
        { 
            // Scans are ignored while no master is set.
            if (string.IsNullOrWhiteSpace(Master))
            {
                return;
            }

            // The work runs on the main thread, and the handler returns without waiting for it.
            XUtils.DeviceEx.InvokeOnMainThreadAsync(async () =>
            { 
                ISscc foundSscc = ViewModelContext.BarcodeCollector.FindSsccByCode(ViewModelContext.TourDataRepository.ActiveTours, args.Value);
                // Unknown codes and codes already listed are ignored, so scanning the same code
                // twice adds it only once.
                if (foundSscc != null && Ssccs.All(s => s.Code != foundSscc.Code))
                {
                    // The old master is captured before it is overwritten so that Reject or Remove
                    // can restore it.
                    string previousMaster = foundSscc.Master;

                    foundSscc.Master = Master;

                    var foundViewModel = await ViewModelContext.ViewModelFactory.CreateViewModelAsync<ISsccViewModel>(foundSscc);

                    // Scanning again a code removed in this session undoes the removal; it is still
                    // saved in this master.
                    if (Removes.ContainsKey(foundSscc.Code))
                    {
                        Removes.Remove(foundSscc.Code);
                    }
                    else if (!NewOnes.ContainsKey(foundSscc.Code))
                    {
                        NewOnes.Add(foundSscc.Code, foundViewModel);
                        // Only this line writes PreviousMasters; Remove and RejectAsync read it
                        // back by code.
                        PreviousMasters[foundSscc.Code] = previousMaster;
                    }

                    Ssccs.Add(foundViewModel);
                }
            }, false);
        }
    }
}
