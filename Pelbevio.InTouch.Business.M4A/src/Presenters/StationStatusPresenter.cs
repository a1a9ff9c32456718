/*
 * Records a new status for one or more tour stations, running a fixed sequence of configured
 * checks and interactions first. Start waits until both the driving-status service and
 * Communication are available, then branches. For NotServed it asks for a problem text, and for
 * Canceled it asks for confirmation. Any other status runs a chain of private steps in this order:
 * checklists, position checklists, signatures, loading units, reports, weight, and driving state.
 * Each step calls the next one directly. Some steps return early after starting an interaction.
 * The Finished event is raised on every path that completes or aborts the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autofac;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Business;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
    public class StationStatusPresenter : M4ATourPresenterBase
    {
        /// <summary>
        /// Request code passed with the station checklist interaction. OnActivityResult only logs
        /// results, whatever their code.
        /// </summary>
        internal const int StationChecklistCode = 2016020901;

        #region Delegates

        /// <summary>
        /// Event for finish driver period choice.
        /// </summary>
        public event EventHandler Finished;

        #endregion Delegates

        #region Fields

        /// <summary>
        /// The single target status for every station. It selects the branch in Start and the
        /// triggers matched in CheckAction.
        /// </summary>
        private readonly StationStatus stationStatus;
        private readonly IList<IPresentationStation> stations;
        private readonly bool confirmed;
        /// <summary>
        /// Optional values forwarded to Communication.SetStationStatus. A null value is sent as an
        /// empty string.
        /// </summary>
        private readonly string wab1;
        private readonly string wab2;
        /// <summary>
        /// Preset weight. When it is above zero it is sent as the status info, and no weight is
        /// asked for. When it is zero, as in the first two constructors, the weight may be
        /// requested interactively.
        /// </summary>
        private readonly int weight;

        private IDrivingStatus drivingStatus;

        /// <summary>
        /// Stations whose status is held back until a weight is entered. They are consumed from the
        /// front, one per WeightReturnValue call.
        /// </summary>
        private List<IPresentationStation> weightStations;
        /// <summary>
        /// Set when Start ran before its services were available, so that OnServiceConnect retries
        /// it.
        /// </summary>
        private bool toStart;

        private IDialogInteraction dialogInteraction;
        private IProblemSelectionInteraction problemSelectionInteraction;
        private IWeightReturnInteraction weightReturnInteraction;
        /// <summary>
        /// Checklist storages found finished or optional in CheckChecklist. They are passed along
        /// with each station's status.
        /// </summary>
        private readonly Dictionary<IPresentationStation, IChecklistStorage> checklistStorages = new Dictionary<IPresentationStation, IChecklistStorage>();

        /// <summary>
        /// Report status text built in CheckReport. It is used as the status info only when no
        /// explicit info string is given.
        /// </summary>
        private string infoText = string.Empty;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// The stations are copied into a private list, so later changes to the caller's sequence
        /// do not affect this presenter. Binding IDrivingStatus leads to OnServiceConnect, which
        /// stores the service.
        /// </summary>
        public StationStatusPresenter(M4APresenter presenter, IEnumerable<IPresentationStation> stations, StationStatus stationStatus, bool confirmed)
            : base(presenter)
        {
            this.stations = new List<IPresentationStation>(stations);
            this.stationStatus = stationStatus;
            this.confirmed = confirmed;
            BindService<IDrivingStatus>();
            Log.Debug(string.Format(
                "StationStatusPresenter {0} stationStatus {1} confirmed {2}",
                this.stations.Count,
                stationStatus,
                confirmed));
            foreach (var xStation in this.stations)
            {
                Log.Debug(string.Format("StationStatusPresenter {0}", xStation));
            }
        }

        public StationStatusPresenter(M4APresenter presenter, IEnumerable<IPresentationStation> stations, StationStatus stationStatus, bool confirmed, string wab1, string wab2)
            : this(presenter, stations, stationStatus, confirmed)
        {
            this.wab1 = wab1;
            this.wab2 = wab2;
            Log.Debug(string.Format("StationStatusPresenter wab1 {0} wab2 {1}", wab1, wab2));
        }

        public StationStatusPresenter(M4APresenter presenter, IEnumerable<IPresentationStation> stations, StationStatus stationStatus, bool confirmed, int weight)
            : this(presenter, stations, stationStatus, confirmed)
        {
            this.weight = weight;
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// Results of started interactions, including the checklist with StationChecklistCode, are
        /// only logged here. Nothing in this class resumes the check chain from a result.
        /// </summary>
        protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
        {
            Log.DebugFormat(
                    "OnActivityResult {0} {1} {2} IsDisposed {3} igorder for status presenter",
                    resultCode,
                    requestCode,
                    resultBundle,
                    IsDisposed);
        }

        /// <summary>
        /// Created lazily, and only when the client configuration has at least one problem message.
        /// Otherwise it returns null, and Start sets the statuses directly with empty info.
        /// </summary>
        private IProblemSelectionInteraction ProblemSelectionInteraction
        {
            get
            {
                if (problemSelectionInteraction == null &&
                    ClientConfiguration != null &&
                    ClientConfiguration.ProblemMessages.Length > 0)
                {
                    problemSelectionInteraction = GetSubInteraction<IProblemSelectionInteraction>();
                    if (problemSelectionInteraction != null)
                    {
                        problemSelectionInteraction.BackRequest += ProblemTemplateCanceled;
                        problemSelectionInteraction.TemplateSelected += ProblemTemplateSelected;
                        problemSelectionInteraction.Update(ClientConfiguration.ProblemMessages);
                    }
                }

                return problemSelectionInteraction;
            }
        }

        /// <summary>
        /// It stays null once the status was already confirmed at construction. Start then cancels
        /// the stations without asking.
        /// </summary>
        private IDialogInteraction DialogInteraction
        {
            get
            {
                if (dialogInteraction == null &&
                    !confirmed)
                {
                    dialogInteraction = GetSubInteraction<IDialogInteraction>();
                    if (dialogInteraction != null)
                    {
                        dialogInteraction.Finished += DialogFinished;
                    }
                }

                return dialogInteraction;
            }
        }

        /// <summary>
        /// Lazily created and subscribed once. Later calls reuse the same instance for each weight
        /// prompt.
        /// </summary>
        private IWeightReturnInteraction WeightReturnInteraction
        {
            get
            {
                if (weightReturnInteraction == null)
                {
                    weightReturnInteraction = GetSubInteraction<IWeightReturnInteraction>();
                    if (weightReturnInteraction != null)
                    {
                        weightReturnInteraction.ReturnValue += WeightReturnValue;
                    }
                }

                return weightReturnInteraction;
            }
        }

        /// <summary>
        /// Safe to call before services connect. It only sets toStart, and OnServiceConnect calls
        /// it again after each connection until both dependencies are present.
        /// </summary>
        public void Start()
        {
            if (drivingStatus == null ||
                Communication == null)
            {
                toStart = true;
                return;
            }

            toStart = false;

            // A problem template, or a confirmed dialog, ends in SetAllStationStatus. Backing out
            // of either one only raises Finished, and no status is set.
            if (stationStatus == StationStatus.NotServed)
            {
                if (ProblemSelectionInteraction != null)
                {
                    ProblemSelectionInteraction.Show();
                }
                else
                {
                    SetAllStationStatus(string.Empty);
                    OnFinish();
                }
            }
            else if (stationStatus == StationStatus.Canceled)
            {
                if (DialogInteraction != null)
                {
                    DialogInteraction.Show(DialogQuestionType.Cancel);
                }
                else
                {
                    SetAllStationStatus(string.Empty);
                    OnFinish();
                }
            }
            else
            {
                // Every other status enters the check chain. Each step calls the next, ending with
                // CheckWeight.
                CheckChecklist();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The backing fields are used instead of the properties, so that disposing never
            // creates an interaction just to unsubscribe from it.
            if (dialogInteraction != null)
            {
                dialogInteraction.Finished -= DialogFinished;
            }

            if (problemSelectionInteraction != null)
            {
                problemSelectionInteraction.BackRequest -= ProblemTemplateCanceled;
                problemSelectionInteraction.TemplateSelected -= ProblemTemplateSelected;
            }

            if (weightReturnInteraction != null)
            {
                weightReturnInteraction.ReturnValue -= WeightReturnValue;
            }

            UnbindService(drivingStatus);
            base.Dispose(disposing);
        }

        protected override void SynchronizationOccurred()
        {
        }

        protected override void FileAdded()
        {
        }

        protected override void OnServiceDisconnect(Type serviceType, object service)
        {
            base.OnServiceDisconnect(serviceType, service);
            if (typeof(IDrivingStatus) == serviceType)
            {
                // Clearing the reference makes CheckDrivingPeriodConfiguration skip the
                // driving-state update, and makes Start wait again.
                drivingStatus = null;
            }
        }

        protected override void OnServiceConnect(Type serviceType, object service)
        {
            base.OnServiceConnect(serviceType, service);
            if (typeof(IDrivingStatus) == serviceType)
            {
                drivingStatus = (IDrivingStatus)service;
            }

            // Any service connection retries a deferred Start. Start itself checks again whether
            // both dependencies are now available.
            if (toStart)
            {
                Start();
            }
        }

        private void OnFinish()
        {
            if (Finished != null)
            {
                Finished(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// When the cancel dialog is not cancelled, all stations get the Canceled status with empty
        /// info. Finished is raised in both cases.
        /// </summary>
        private void DialogFinished(object sender, CancelEventArgs cancelEvent)
        {
            if (!cancelEvent.Cancel)
            {
                SetAllStationStatus(string.Empty);
            }

            OnFinish();
        }

        private void SetAllStationStatus(string info)
        {
            // Stations are walked from last to first through LINQ Reverse, so the stored list
            // keeps its order. The boolean result of SetStationStatus is not used here.
            foreach (var xStation in stations.Reverse())
            {
                SetStationStatus(xStation, info);
            }
        }

        /// <summary>
        /// A null template counts as backing out: nothing is set, but the flow still finishes.
        /// </summary>
        private void ProblemTemplateSelected(object sender, TextSelectedEventArgs e)
        {
            if (e.Template != null)
            {
                SetAllStationStatus(e.Template);
            }

            OnFinish();
        }

        private void ProblemTemplateCanceled(object sender, System.EventArgs e)
        {
            OnFinish();
        }

        /// <summary>
        /// True only when the trigger for the station's type matches the current status. Loading
        /// stations use the load trigger and Unloading stations the unload trigger. Any other type
        /// is logged and gives false.
        /// </summary>
        private bool CheckAction(IPresentationStation station, ActionTrigger loadActionTrigger, ActionTrigger unloadActionTrigger)
        {
            bool startInteraction = false;
            if (station.Type == StationType.Loading)
            {
                if (stationStatus.IsMatchActionTrigger(loadActionTrigger))
                {
                    startInteraction = true;
                }
            }
            else if (station.Type == StationType.Unloading)
            {
                if (stationStatus.IsMatchActionTrigger(unloadActionTrigger))
                {
                    startInteraction = true;
                }
            }
            else
            {
                Log.ErrorFormat("CheckActions Unknown station type {0}", station);
            }

            return startInteraction;
        }

        /// <summary>
        /// Unlike the checklist step, this starts a signature interaction for each matching station
        /// and does not stop. The chain then continues with CheckLoadingUnits.
        /// </summary>
        private void CheckSignature()
        {
            foreach (var xStation in stations)
            {
                //// Loading Check
                var xStationConfiguration = ClientConfiguration.GetStationConfiguration(xStation.ConfigurationType);
                if (xStationConfiguration.SignatureLoadingAction == ActionTrigger.None &&
                    xStationConfiguration.SignatureUnloadingAction == ActionTrigger.None)
                {
                    continue;
                }
                
                if (CheckAction(xStation, xStationConfiguration.SignatureLoadingAction, xStationConfiguration.SignatureUnloadingAction))
                {
                    // The station's loading or unloading checklist number goes into the bundle,
                    // keyed by station Id, with Tours storage.
                    long checklistNumber = xStation.Type ==
                                               StationType.Loading
                                                   ? xStationConfiguration.LoadingChecklistNumber
                                                   : xStationConfiguration.UnloadingChecklistNumber;

                    object stationBundle = CreateStationBundle(xStation);
                    BundleProxy.PutLong(stationBundle, InTouchBusinessStrings.ChecklistNumberTag, checklistNumber);
                    BundleProxy.PutInt(stationBundle, InTouchBusinessStrings.StorageTypeTag, (int)StorageType.Tours);
                    BundleProxy.PutString(stationBundle, InTouchBusinessStrings.StorageIdTag, xStation.Id.ToString());
                    StartInteraction(typeof(ISignatureInteraction), stationBundle);
                }
            }

            CheckLoadingUnits();
        }

        /// <summary>
        /// The triggers checked here are global, not per station. When both are None, every station
        /// is skipped. A station qualifies only if it has at least one loading unit.
        /// </summary>
        private void CheckLoadingUnits()
        {
            foreach (var xStation in stations)
            {
                ////  Loading Check
                if (ClientConfiguration.LoadingUnitReportLoadingAction == ActionTrigger.None &&
                    ClientConfiguration.LoadingUnitReportUnloadingAction == ActionTrigger.None)
                {
                    continue;
                }

                if (xStation.LoadingUnits.Any() &&
                    CheckAction(xStation, ClientConfiguration.LoadingUnitReportLoadingAction, ClientConfiguration.LoadingUnitReportUnloadingAction))
                {                    
                    object stationBundle = CreateStationBundle(xStation);
                    StartInteraction(typeof(ILoadingUnitsInteraction), stationBundle);
                }
            }

            CheckReport();
        }

        /// <summary>
        /// Skipped entirely, straight to CheckWeight, when neither report trigger is set and manual
        /// reports are off. Stations whose report cannot be fetched are passed over.
        /// </summary>
        private void CheckReport()
        {
            if (ClientConfiguration.HtmlReportLoadingAction == ActionTrigger.None &&
                ClientConfiguration.HtmlReportUnloadingAction == ActionTrigger.None &&
                !ClientConfiguration.HtmlReportSetManual)
            {
                CheckWeight();
                return;
            }

            foreach (var xStation in stations)
            {
                string xmlString;
                IReportStorage reportStorage;
                if (!Communication.GetHtmlReport(xStation, out xmlString, out reportStorage))
                {
                    continue;
                }
                
                // A mandatory report on the configured last status, not yet sent and with no
                // problem reported, opens the report interaction. The method then returns, so no
                // weight or status step runs.
                if (reportStorage.Mandatory &&
                    ClientConfiguration.GetLastStatus() == stationStatus)
                {
                    if (!xStation.ProblemReported.GetValueOrDefault() &&
                        !reportStorage.WasSent)
                    {
                        StartInteraction(typeof(IReportInteraction), CreateStationBundle(xStation));
                        return;
                    }
                }

                // A matching trigger also opens the report interaction, but the loop and the chain
                // go on.
                if (CheckAction(xStation, ClientConfiguration.HtmlReportLoadingAction, ClientConfiguration.HtmlReportUnloadingAction))
                {
                    StartInteraction(typeof(IReportInteraction), CreateStationBundle(xStation));
                }
                else if (reportStorage.Mandatory &&
                        ClientConfiguration.GetLastStatus() == stationStatus)
                {
                    if (!xStation.ProblemReported.GetValueOrDefault() &&
                        !reportStorage.WasSent)
                    {
                        StartInteraction(typeof(IReportInteraction), CreateStationBundle(xStation));
                        return;
                    }
                }

                // On the last status with a send template, infoText records the report's sent
                // status. If several stations qualify, the last one wins.
                if (ClientConfiguration.GetLastStatus() == stationStatus &&
                    !string.IsNullOrWhiteSpace(reportStorage.SendMessageTemplate))
                {
                    infoText = string.Format("SoloInfo: report status - {0}", reportStorage.SentStatus);
                }
            }
            CheckWeight();
        }

        /// <summary>
        /// Walks the stations and starts the checklist interaction for the first one whose trigger
        /// matches and whose checklist still needs filling, then returns. The remaining steps run
        /// only when no checklist is started.
        /// </summary>
        private void CheckChecklist()
        {
            foreach (var xStation in stations)
            {
                ////  Loading Check
                var xStationConfiguration = ClientConfiguration.GetStationConfiguration(xStation.ConfigurationType);
                if (xStationConfiguration.LoadingChecklistAction == ActionTrigger.None &&
                    xStationConfiguration.UnloadingChecklistAction == ActionTrigger.None)
                {
                    continue;
                }

                if (CheckAction(xStation, xStationConfiguration.LoadingChecklistAction, xStationConfiguration.UnloadingChecklistAction))
                {
                    long checklistNumber = xStation.Type ==
                                               StationType.Loading
                                                   ? xStationConfiguration.LoadingChecklistNumber
                                                   : xStationConfiguration.UnloadingChecklistNumber;

                    IChecklist checklist = ClientConfiguration.GetChecklistByNumber(checklistNumber);
                    if (checklist == null)
                    {
                        Log.Warn(string.Format("CheckChecklist is null {0} {1}", xStation, checklistNumber));
                        continue;
                    }

                    string stationId = xStation.Id.ToString();
                    const StorageType storageType = StorageType.Tours;

                    var storage = Communication.GetChecklistStorage(stationId, storageType, checklist);
                    // A storage with a Finished value is accepted when the checklist is optional
                    // or already finished. It is then remembered for SetStationStatus. A
                    // mandatory, unfinished checklist, or a storage without a Finished value,
                    // opens the interaction.
                    if (storage.Finished.HasValue)
                    {
                        if (!checklist.IsMandatory ||
                            storage.Finished.Value)
                        {
                            Log.Warn(string.Format("CheckChecklist is finished {0} {1} finshed = {2}", xStation, checklist, storage.Finished));
                            checklistStorages[xStation] = storage;
                            continue;
                        }
                    }

                    object stationBundle = CreateStationBundle(xStation);
                    BundleProxy.PutLong(stationBundle, InTouchBusinessStrings.ChecklistNumberTag, checklistNumber);
                    BundleProxy.PutInt(
                        stationBundle,
                        InTouchBusinessStrings.StorageTypeTag,
                        (int)storageType);
                    BundleProxy.PutString(stationBundle, InTouchBusinessStrings.StorageIdTag, stationId);
                    // The status is written through a short cast into an int entry.
                    BundleProxy.PutInt(stationBundle, InTouchBusinessStrings.StationStausTag, (short)stationStatus);
                    StartInteraction(typeof(IChecklistInteraction), stationBundle, StationChecklistCode);
                    return;
                }
            }

            // With exactly one station and the Finished status, its checklist storage is picked up
            // without starting an interaction, so it can be sent with the status.
            if (stationStatus == StationStatus.Finished &&
                stations.Count == 1)
            {
                var xStation = stations.First();
                var xStationConfiguration = ClientConfiguration.GetStationConfiguration(xStation.ConfigurationType);

                long checklistNumber = xStation.Type ==
                                           StationType.Loading
                                               ? xStationConfiguration.LoadingChecklistNumber
                                               : xStationConfiguration.UnloadingChecklistNumber;

                var checklist = ClientConfiguration.GetChecklistByNumber(checklistNumber);
                if (checklist == null)
                {
                    Log.Warn(string.Format("CheckChecklist is null {0} {1}", xStation, checklistNumber));
                    CheckPositionChecklist();
                    return;
                }

                string stationId = xStation.Id.ToString();
                const StorageType storageType = StorageType.Tours;

                var storage = Communication.GetChecklistStorage(stationId, storageType, checklist);
                if (storage.Finished.HasValue)
                {
                    if (!checklist.IsMandatory ||
                        storage.Finished.Value)
                    {
                        Log.Debug(string.Format("CheckChecklist is finished {0} {1} finshed = {2}", xStation, checklist, storage.Finished));
                        checklistStorages[xStation] = storage;
                    }
                }
            }

            CheckPositionChecklist();
        }

        /// <summary>
        /// Applies only when the target status is the configured last status. Each mandatory items
        /// checklist must then be valid for every position of the station.
        /// </summary>
        private void CheckPositionChecklist()
        {
            if (ClientConfiguration.GetLastStatus() != stationStatus)
            {
                CheckSignature();
                return;
            }

            foreach (var xStation in stations)
            {
                ////  Loading Check
                var xStationConfiguration = ClientConfiguration.GetStationConfiguration(xStation.ConfigurationType);
                long checklistNumber = xStation.Type ==
                                        StationType.Loading
                                            ? xStationConfiguration.LoadingItemsChecklistNumber
                                            : xStationConfiguration.UnloadingItemsChecklistNumber;

                var checklist = ClientConfiguration.GetChecklistByNumber(checklistNumber);

                if (checklist != null &&
                    checklist.IsMandatory)
                {
                    foreach (var xPosition in xStation.Positions)
                    {
                        // One invalid position ends the flow through Finished, and no station
                        // status is set.
                        if (!PostionStorageProvider(xPosition, checklist).Valid.GetValueOrDefault())
                        {
                            OnFinish();
                            return;
                        }
                    }
                }
            }

            CheckSignature();
        }

        /// <summary>
        /// Every station goes through SetStationStatus now. The ones that need a weight are
        /// collected instead of being set, and are handled one at a time.
        /// </summary>
        private void CheckWeight()
        {
            weightStations = new List<IPresentationStation>(3);
            foreach (var xStation in stations)
            {
                if (SetStationStatus(xStation, null))
                {
                    weightStations.Add(xStation);
                }
            }

            ShowWeightInteraction();
        }

        /// <summary>
        /// Called again after each entered weight. Once the list is empty, it moves on to the
        /// driving-state step.
        /// </summary>
        private void ShowWeightInteraction()
        {
            if (weightStations.Count == 0)
            {
                if (CheckDrivingPeriodConfiguration())
                {
                    ShowDrivingPeriodChoiceDialog();
                }
                else
                {
                    OnFinish();
                }
            }
            else
            {
                // ReSharper disable once PossibleNullReferenceException
                WeightReturnInteraction.Show();
            }
        }

        /// <summary>
        /// A non-negative value is sent with invariant culture, so 12.5 becomes "12.5", for the
        /// first waiting station. A negative value aborts, and the remaining stations keep their
        /// old status.
        /// </summary>
        private void WeightReturnValue(object sender, ValueEventArgs<decimal> e)
        {
            if (e.Value >= 0)
            {
                SetStationStatus(weightStations[0], e.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                weightStations.RemoveAt(0);
                ShowWeightInteraction();
            }
            else
            {
                OnFinish();
            }

            return;
        }

        /// <summary>
        /// Only Arrival, LoadingStart, LoadingEnd and Departure map to a configured driving action.
        /// Other statuses, or a missing service or configuration, give false.
        /// </summary>
        private bool CheckDrivingPeriodConfiguration()
        {
            if (drivingStatus != null &&
                ClientConfiguration != null)
            {
                switch (stationStatus)
                {
                    case StationStatus.Arrival:
                        return SetDrivingStatus(ClientConfiguration.DrivingActionArrival);

                    case StationStatus.LoadingStart:
                        return SetDrivingStatus(ClientConfiguration.DrivingActionLoadingStart);

                    case StationStatus.LoadingEnd:
                        return SetDrivingStatus(ClientConfiguration.DrivingActionLoadingEnd);

                    case StationStatus.Departure:
                        return SetDrivingStatus(ClientConfiguration.DrivingActionDeparture);
                }
            }

            return false;
        }

        /// <summary>
        /// Only raises Finished, so both results of CheckDrivingPeriodConfiguration lead to
        /// OnFinish.
        /// </summary>
        private void ShowDrivingPeriodChoiceDialog()
        {
            OnFinish();
        }

        /// <summary>
        /// Applies the state immediately with the current UTC time and returns false. Only
        /// AskForState returns true, and it changes nothing. Unlisted actions do nothing.
        /// </summary>
        private bool SetDrivingStatus(DrivingStateAction action)
        {
            switch (action)
            {
                case DrivingStateAction.SetBusy:
                    drivingStatus.SetCurrentDrivingState(DrivingState.Busy, DateTime.UtcNow);
                    break;

                case DrivingStateAction.SetDriving:
                    drivingStatus.SetCurrentDrivingState(DrivingState.Driving, DateTime.UtcNow);
                    break;

                case DrivingStateAction.SetResting:
                    drivingStatus.SetCurrentDrivingState(DrivingState.Resting, DateTime.UtcNow);
                    break;

                case DrivingStateAction.SetDisabled:
                    drivingStatus.SetCurrentDrivingState(DrivingState.Undefined, DateTime.UtcNow);
                    break;

                case DrivingStateAction.AskForState:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the status was held back for a weight. A sent status, or a
        /// forbidden change, returns false.
        /// </summary>
        private bool SetStationStatus(IPresentationStation station, string xml)
        {
            bool enableWeight = CheckAction(station, ClientConfiguration.WeightReturnLoadingAction, ClientConfiguration.WeightReturnUnloadingAction);

            // Canceling bypasses both status-change checks. Any other status must pass them, and a
            // refused station is never collected for weight.
            if (stationStatus != StationStatus.Canceled)
            {
                if (!station.CanStationStatusChange())
                {
                    Log.ErrorFormat("SetStationStatus forbiden status {0} {1}", station, stationStatus);
                    return false;
                }

                if (!station.CanStrictStatusChange(stationStatus, Log))
                {
                    Log.ErrorFormat("SetStationStatus forbiden status {0} {1}", station, stationStatus);

                    return false;
                }
            }

            // The status is sent unless weight return is enabled for this trigger, no preset
            // weight exists and no info text is given.
            if (!enableWeight ||
                weight > 0 ||
                !string.IsNullOrWhiteSpace(xml))
            {
                // A preset weight replaces missing info. For example, weight 1500 with null xml
                // sends "1500".
                if (weight > 0 &&
                    string.IsNullOrWhiteSpace(xml))
                {
                    xml = weight.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                // A null xml falls back to the report infoText, while an empty string is sent as
                // it is.
                Communication.SetStationStatus(
                    station,
                    stationStatus,
                    xml ?? this.infoText,
                    this.wab1 ?? string.Empty,
                    this.wab2 ?? string.Empty,
                    checklistStorages.GetValueOrDefault(station));
            }
            else
            {
                return true;
            }

            return false;
        }

        #endregion Methods
    }
}
