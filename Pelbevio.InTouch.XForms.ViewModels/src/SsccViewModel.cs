/*
 * Presents one scanned SSCC code as a bindable row. UpdateAsync hands the incoming data to the
 * private Sscc setter, which picks the loading or unloading SSCC configuration list by station
 * type. From that list it derives the displayed code, status text and type, the highlight flag,
 * the offered statuses and the edit and menu flags. The options command builds an action sheet
 * from PossibleStatuses, plus a delete entry when editing is allowed, and the chosen item runs
 * SetSsccStatusCommand or RemoveSsccCodeCommand back on this instance. Setting a status may first
 * require a confirmed and valid checklist before the repository stores it and the displayed status
 * changes.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.InTouchService.Contracts.Objects;
    using Pelbevio.InTouch.XForms.AppResources.Properties;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.InTouch.XForms.Utils.Input;
    using Pelbevio.InTouch.XForms.Utils.Interfaces;
    using Pelbevio.InTouch.XForms.ViewModels.Customs;

    public class SsccViewModel : ViewModelBase, ISsccViewModel
    {
        /// <summary>
        /// Static and so shared by every instance; OpenActionSheet clears and refills it on each
        /// call, so it only holds the items of the most recently opened sheet.
        /// </summary>
        private static readonly List<ActionSheetItem<ISsccViewModel>> actionSheet = new List<ActionSheetItem<ISsccViewModel>>();

        /// <summary>
        /// Static cache shared by all instances, keyed by status description or by a prefixed key
        /// for the delete entry, so each item is built once and reused. Items act on the
        /// ISsccViewModel passed to their Action, not on the instance that created them.
        /// </summary>
        private static readonly Dictionary<string, ActionSheetItem<ISsccViewModel>> actionSheetItems = new Dictionary<string, ActionSheetItem<ISsccViewModel>>();

        private string status;

        private IEnumerable<string> possibleStatuses;

        /// <summary>
        /// Filled in the Sscc setter and searched both for the current status and by
        /// ExecuteSetSsccStatusCommandAsync; it stays null until a non-null Sscc has been set.
        /// </summary>
        private ISccConfiguration[] ssccConfigurations;

        private ISscc sscc;

        private string code;

        private StatusType statusType;

        private bool isMarked;

        private bool isEditAllowed;

        private bool hasContextMenu;

        private IEnumerable<string> ssccLines;

        public SsccViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.OpenSsccOptionsCommand = new CustomCommand(this.ExecuteOpenSsccOptionsCommandAsync);
            this.SetSsccStatusCommand = new CustomCommand<string>(this.ExecuteSetSsccStatusCommandAsync);
            this.RemoveSsccCodeCommand = new CustomCommand(this.ExecuteRemoveSsccCodeCommandAsync);
        }

        public ICustomCommand OpenSsccOptionsCommand { get; }

        public ICustomCommand SetSsccStatusCommand { get; }

        public ICustomCommand RemoveSsccCodeCommand { get; }

        public IEnumerable<string> SsccLines
        {
            get => this.ssccLines;
            set => this.SetValue(ref this.ssccLines, value);
        }

        public string Code
        {
            get => this.code;
            set => this.SetValue(ref this.code, value);
        }

        public StatusType StatusType
        {
            get => this.statusType;
            set => this.SetValue(ref this.statusType, value);
        }

        public string Status
        {
            // A null status reads as an empty string, so bindings never receive null.
            get => this.status ?? string.Empty;
            set => this.SetValue(ref this.status, value);
        }

        public bool IsMarked
        {
            get => this.isMarked;
            set => this.SetValue(ref this.isMarked, value);
        }

        public IEnumerable<string> PossibleStatuses
        {
            get => this.possibleStatuses;
            set => this.SetValue(ref this.possibleStatuses, value);
        }

        public bool IsEditAllowed
        {
            get => this.isEditAllowed;
            set => this.SetValue(ref this.isEditAllowed, value);
        }

        public bool HasContextMenu
        {
            get => this.hasContextMenu;
            set => this.SetValue(ref this.hasContextMenu, value);
        }

        public ISscc Sscc
        {
            get => this.sscc;
            private set
            {
                // Null, which includes UpdateAsync data that is not an ISscc, leaves the previous
                // SSCC and every derived property unchanged.
                if (value == null)
                {
                    return;
                }

                this.sscc = value;

                this.ssccConfigurations = value.Position.Station.Type == InTouchService.Contracts.StationType.Loading
                    ? this.ViewModelContext.ConfigurationProvider.Configuration.SsccLoadingConfiguration
                    : this.ViewModelContext.ConfigurationProvider.Configuration.SsccUnloadingConfiguration;

                // The current configuration is the entry whose SsccStatusNumber equals the SSCC's
                // Status; with no match or no list, StatusType falls back to NoStatus and Status
                // to the localized no-status text.
                var currentConfiguration = this.ssccConfigurations?.FirstOrDefault(s => s.SsccStatusNumber == value.Status);
                var lastMarkedCode = this.ViewModelContext.BarcodeCollector.LastSscc;
                var scanningAllowed = this.ViewModelContext.StationStatusHelper.ScanningAllowed(value.Position.Station);

                this.Code = value.Code;
                this.StatusType = ((StatusType?)currentConfiguration?.ScanType) ?? StatusType.NoStatus;
                this.Status = string.IsNullOrWhiteSpace(currentConfiguration?.DescriptionOnDevice) ? Strings.SSCC_NoStatus : currentConfiguration.DescriptionOnDevice;
                // Marked only when both the code and the station id match the last collected SSCC,
                // so the same code at another station is not highlighted.
                this.IsMarked = lastMarkedCode != null && value.Code == lastMarkedCode.Code && value.Position.StationId == lastMarkedCode.Position.StationId;
                // StatusType is already assigned above, which this check needs. Statuses are
                // offered only when scanning is allowed; an unloading station gets the whole list,
                // while a loading station gets nothing once the type is NotDeliverable.
                if (scanningAllowed && value.Position.Station.Type == InTouchService.Contracts.StationType.Unloading)
                {
                    this.PossibleStatuses = this.ssccConfigurations?.Select(c => c.DescriptionOnDevice) ?? Enumerable.Empty<string>();
                }
                else if (scanningAllowed && value.Position.Station.Type == InTouchService.Contracts.StationType.Loading && this.StatusType != StatusType.NotDeliverable)
                {
                    this.PossibleStatuses = this.ssccConfigurations?.Select(c => c.DescriptionOnDevice) ?? Enumerable.Empty<string>();
                }
                else
                {
                    this.PossibleStatuses = Enumerable.Empty<string>();
                }

                this.IsEditAllowed = scanningAllowed && this.sscc.EditAllowed.GetValueOrDefault();
                // Example: scanning allowed, EditAllowed null and an empty configuration list give
                // IsEditAllowed false and no statuses, so HasContextMenu is false.
                this.HasContextMenu = scanningAllowed && (this.IsEditAllowed || this.PossibleStatuses.Any());

                var ssccLines = value.Position.Station.Type == InTouchService.Contracts.StationType.Loading
                    ? value.ExtraInfo?.SsccLinesLoading
                    : value.ExtraInfo?.SsccLinesUnloading;

                // Without extra-info lines for this station type, the code itself becomes the
                // single displayed line.
                ssccLines ??= new[] { value.Code };

                this.SsccLines = ssccLines;
            }
        }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            this.Sscc = data as ISscc;
        }

        /// <summary>
        /// statusCode is an on-device description picked from the sheet, and an unknown one does
        /// nothing. When the matching status has a checklist number above zero, the checklist is
        /// shown on the main thread. The status is stored only if the result is an
        /// IChecklistStorage that is both confirmed and valid; otherwise it stays unchanged.
        /// </summary>
        private async Task ExecuteSetSsccStatusCommandAsync(string statusCode)
        {
            var ssccConfiguration = this.ssccConfigurations?.FirstOrDefault(c => c.DescriptionOnDevice == statusCode);
            if (ssccConfiguration == null)
            {
                return;
            }

            if (this.Sscc.GetChecklistNumber(ssccConfiguration.SsccStatusNumber) > 0)
            {
                await DeviceEx.InvokeOnMainThreadAsync(async () =>
                {
                    var storage = await this.ViewModelContext.NavigationService.ShowChecklistAsync(this.Sscc, ssccConfiguration.SsccStatusNumber) as IChecklistStorage;
                    if (storage != null && storage.Confirmed && storage.Valid)
                    {
                        await this.InternalStatusSetAsync(ssccConfiguration, statusCode);
                    }
                });
            }
            else
            {
                await this.InternalStatusSetAsync(ssccConfiguration, statusCode);
            }
        }

        /// <summary>
        /// Persists through the repository, passing the SSCC's Master, then mirrors the new scan
        /// type and description locally; if the repository call throws, the displayed values are
        /// not changed.
        /// </summary>
        private async Task InternalStatusSetAsync(ISccConfiguration config, string statusCode)
        {
            await this.ViewModelContext.TourDataRepository.SetScanningCodeAsync(this.Sscc, config, this.Sscc.Master);

            this.StatusType = (StatusType)config.ScanType;
            this.Status = statusCode;
        }

        private async Task ExecuteRemoveSsccCodeCommandAsync()
        {
            // Deletes only after the user confirms; this view model's own properties are not
            // touched here.
            if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_Delete_Sscc_Caption, Strings.Dialog_Delete_Sscc_Message))
            {
                await this.ViewModelContext.TourDataRepository.DeleteScanningCodeAsync(this.Sscc);
            }
        }

        private Task ExecuteOpenSsccOptionsCommandAsync()
        {
            return this.OpenActionSheet();
        }

        private async Task OpenActionSheet()
        {
            // Clearing first keeps entries from an earlier opening, possibly of another instance,
            // out of this sheet.
            actionSheet.Clear();

            foreach (var possibleStatus in this.PossibleStatuses)
            {
                if (!actionSheetItems.TryGetValue(possibleStatus, out var actionSheetItem))
                {
                    // Each foreach iteration has its own possibleStatus variable, so every cached
                    // item's lambda sets its own status.
                    actionSheetItem = new ActionSheetItem<ISsccViewModel>(possibleStatus, s => true, s => s.SetSsccStatusCommand.Execute(possibleStatus));
                    actionSheetItems.Add(possibleStatus, actionSheetItem);
                }

                actionSheet.Add(actionSheetItem);
            }

            if (this.IsEditAllowed)
            {
                // The prefix keeps the delete entry's key apart from any status description that
                // happens to equal the delete caption.
                var actionKey = "SsccViewModel.IsEditAllowed." + Strings.Dialog_Delete_Sscc_Command;
                if (!actionSheetItems.TryGetValue(actionKey, out var removeScanningCommand))
                {
                    removeScanningCommand = new ActionSheetItem<ISsccViewModel>(Strings.Dialog_Delete_Sscc_Command, s => true, s => s.RemoveSsccCodeCommand.Execute(null));
                    actionSheetItems.Add(actionKey, removeScanningCommand);
                }

                actionSheet.Add(removeScanningCommand);
            }

            var option = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Function_ScanningStatus, actionSheet, true, a => a.Caption);
            // A null result runs no action; otherwise the chosen item acts on this instance.
            option?.Action(this);
        }
    }
}
