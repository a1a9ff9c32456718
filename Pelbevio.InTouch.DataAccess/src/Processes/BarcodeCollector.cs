/*
 * Turns barcode scans into label status changes for the active tours. The app lifecycle calls,
 * data refreshes and loss of a scanner all lead to CheckScanners. CheckScanners enables the
 * scanner manager only while the app is in the foreground and the SSCC configuration is active.
 * Each scan is routed by the ScanningStates flags. Mismatch and master-gathering modes only
 * forward the code, scan-to-add creates a label at CurrentPosition, a master label starts or
 * completes a master assignment, and any other code is looked up and marked through
 * SetScanStatusAsync. CurrentMaster, CurrentPosition and LastSscc are state shared between outside
 * callers and the scan handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class BarcodeCollector : DataRefreshTask, IAppStateAwareTask, IBarcodeCollector
    {
        /// <summary>
        /// A code counts as a master label when its lower-cased form starts with this prefix, so
        /// "M123" and "m123" both match.
        /// </summary>
        private const string MASTER_LABEL_START = "m";
        private readonly ILog log = LogManager.GetLogger(typeof(BarcodeCollector));
        private readonly IBarcodeScannerManager scannerManager;
        private readonly ITourDataRepository tourDataRepository;
        private readonly Contracts.Presentation.INotificationManager notificationManager;
        private readonly IStationStatusHelper stationStatusHelper;
        /// <summary>
        /// Guards foreground between the lifecycle callbacks and the thread-pool task in
        /// CheckScanners.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Assigned only inside the task started by OnStart, so it is null until that task runs.
        /// </summary>
        private IEnumerable<IBarcodeScanner> scanners;
        private bool foreground;
        private ScanningStates scanningState;

        public BarcodeCollector(IDataRepository dataRepository, IBarcodeScannerManager scannerManager, ITourDataRepository tourDataRepository, Contracts.Presentation.INotificationManager notificationManager, IStationStatusHelper stationStatusHelper)
            : base(dataRepository)
        {
            this.scannerManager = scannerManager;
            this.tourDataRepository = tourDataRepository;
            this.notificationManager = notificationManager;
            this.stationStatusHelper = stationStatusHelper;
        }

        /// <summary>
        /// Holds a combination of ScanningStates flags. The setter posts ScanningStateChanged only
        /// when the combined value changes, so adding a flag that is already set raises nothing.
        /// </summary>
        public ScanningStates ScanningState
        {
            get => scanningState;
            private set
            {
                if (scanningState != value)
                {
                    scanningState = value;
                    AdvancedEventHandler.PostEvent(ScanningStateChanged, this, new ValueEventArgs<ScanningStates>(value));
                }
            }
        }

        public event EventHandler<ValueEventArgs<ScanningStates>> ScanningStateChanged;

        public event EventHandler<ValueEventArgs<string>> ScanCompleted;

        public ISscc LastSscc { get; set; }

        public IPosition CurrentPosition { get; set; }

        public string CurrentMaster { get; set; }

        public void AddState(ScanningStates state)
        {
            ScanningState |= state; 
        }

        public void RemoveState(ScanningStates state)
        {
            ScanningState &= ~state;
        }

        /// <summary>
        /// True when any of the given flags is set, not only when all of them are.
        /// </summary>
        public bool CheckScanningState(ScanningStates state)
        {
            return (ScanningState & state) != 0;
        }

        /// <summary>
        /// Marks the app as foreground at once. Then, on a thread-pool task, it gets the Blue and
        /// Ocr scanners, switches them to continuous reading, subscribes to their events and opens
        /// them, and only after that decides whether to enable them.
        /// </summary>
        public void OnStart()
        {
            log.Debug($"OnStart scanners {scanners}");
            lock (locker)
            {
                foreground = true;
            }

            Task.Run(
                delegate
                {
                    scanners = scannerManager.GetScanners(ScannerTypes.Blue | ScannerTypes.Ocr);
                    foreach (IBarcodeScanner scanner in scanners)
                    {
                        scanner.IsContinuousRead = true;
                        scanner.ScannerStatusChanged += ScannerOnScannerStatusChanged;
                        scanner.ScanCompleted += ScannerOnScanCompleted;
                    }

                    scannerManager.OpenScanners();
                    log.Debug($"Start scanners {scanners}");
                    CheckScanners();
                });
        }

        /// <summary>
        /// In the background CheckScanners disables the scanner manager, whatever the configuration
        /// says.
        /// </summary>
        public void OnSleep()
        {
            log.Debug($"OnSleep scanners {scanners}");
            lock (locker)
            {
                foreground = false;
            }

            CheckScanners();
        }

        public void OnResume()
        {
            log.Debug($"OnResume scanners {scanners}");
            lock (locker)
            {
                foreground = true;
            }

            CheckScanners();
        }

        /// <summary>
        /// The station type picks the list: loading stations use the loading list and every other
        /// type uses the unloading list. The ScanBarcode entry supplies the target status. The
        /// method stops with a notification when there is no entry, when scanning is forbidden, or,
        /// unless force is set, when the label already has that status under the same master. A
        /// false checklist skips the checklist prompt, and force skips the Confirm notice.
        /// </summary>
        public async Task SetScanStatusAsync(ISscc sscc, string master, bool checklist = true, bool force = false)
        {
            if (sscc?.Position?.Station == null)
            {
                return;
            }

            IStation station = sscc.Position.Station;
            ISccConfiguration[] configurations = station.Type == StationType.Loading
                ? Configuration.SsccLoadingConfiguration
                : Configuration.SsccUnloadingConfiguration;
            ISccConfiguration config = configurations?.FirstOrDefault(
                c => c.ScanType == SsccConfigurationType.ScanBarcode);

            if (configurations == null || config == null)
            {
                log.Warn("SetScanningCode no scan code");
                notificationManager.BarcodeNotification(BarcodeNotificationKind.NoScanCode, sscc.Code, sscc);
                return;
            }

            if (!stationStatusHelper.ScanningAllowed(station))
            {
                log.Warn("SetScanningCode scanning not allowed");
                notificationManager.BarcodeNotification(BarcodeNotificationKind.ScanningNotAllowed, sscc.Code, sscc);
                return;
            }

            // Example: config status 5, label status 5, label master "A". Passing master "A" is
            // reported as AlreadyDone; passing "B" sets the label again under B.
            if (!force && sscc.Status == config.SsccStatusNumber && sscc.Master == master)
            {
                log.Warn("SetScanningCode code already scanned");

                notificationManager.BarcodeNotification(BarcodeNotificationKind.AlreadyDone, sscc.Code, sscc);
                return;
            }

            log.Debug($"ScanCode found {sscc.Code} {sscc.Status} station {sscc.Position.Station.Id} {sscc.Position.Station.Type} position {PositionEx.GetIdendifier(sscc.Position)}");
            var checklist2 = !checklist || await notificationManager.CheckSsccChecklistAsync(sscc, config.SsccStatusNumber);
            if (checklist2)
            {
                if (!force)
                {
                    notificationManager.BarcodeNotification(BarcodeNotificationKind.Confirm, sscc.Code, sscc);
                }

                await tourDataRepository.SetScanningCodeAsync(sscc, config, master);
            }
        }

        public ISscc FindSsccByCode(IEnumerable<ITour> tours, string code)
        {
            try
            {
                var candidates = new List<ISscc>();
                foreach (var tour in tours)
                {
                    // Searches every tour, but only stations where scanning is allowed, for labels
                    // with exactly this code.
                    candidates.AddRange(tour.Stations.Where(s=>stationStatusHelper.ScanningAllowed(s)).SelectMany(s => s.Positions).SelectMany(p => p.SsccCodes)
                        .Where(c => c.Code == code).ToList());
                }

                if (!candidates.Any())
                {
                    log.Debug("ScanCode not found " + code);
                    return null;
                }

                ISscc found;
                // A code found once is taken as is. When it is found several times, the
                // loading-station copy wins unless it already has a status and its station is
                // completed; then the unloading copy is used.
                if (candidates.Count == 1)
                {
                    found = candidates.First();
                }
                else
                {
                    found = candidates.First(s => s.Position.Station.Type == StationType.Loading);
                    if (found.Status.HasValue && stationStatusHelper.IsCompleted(found.Position.Station))
                    {
                        found = candidates.First(s => s.Position.Station.Type == StationType.Unloading);
                    }
                }

                return found;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Configuration is read live from the repository, so a refresh can switch the scanners on
        /// or off.
        /// </summary>
        protected override void DataRepositoryDataRefreshed(object sender, EventArgs ev)
        {
            CheckScanners();
        }

        private static bool IsMasterLabel(string code)
        {
            return !string.IsNullOrWhiteSpace(code) && (code.ToLower().StartsWith(MASTER_LABEL_START));
        }

        private async void ScannerOnScanCompleted(object source, ValueEventArgs<string> args)
        {
            // Drops every scan while in the background. Outside MissMatch mode it also drops scans
            // when SsccConfigurationActive is false. A null configuration lets scans through,
            // because null == false evaluates to false.
            if (!foreground
                || (!CheckScanningState(ScanningStates.MissMatch) && Configuration?.SsccConfigurationActive == false))
            {
                return;
            }

            // In MissMatch mode the raw code goes straight to ScanCompleted subscribers, with no
            // lookup or status change.
            if (CheckScanningState(ScanningStates.MissMatch))
            {
                RaiseScanCompletedEvent(source, args.Value);
                return;
            }

            IEnumerable<ITour> tours = tourDataRepository.ActiveTours;

            // Only a null list stops here. An empty list continues and ends in the not-found
            // notifications of the handlers below.
            if (tours == null)
            {
                log.Warn("No active tour found " + args.Value);
                notificationManager.BarcodeNotification(BarcodeNotificationKind.NoTourFound, args.Value, null);
                return;
            }
            
            // While a master is being gathered the code is only forwarded; no label status changes
            // here.
            if (CheckScanningState(ScanningStates.ScanningMaster))
            {
                RaiseScanCompletedEvent(source, args.Value);
                return;
            }

            // Scan-to-add searches only the selected active tour when one exists, otherwise all
            // active tours.
            if (CheckScanningState(ScanningStates.ScanToAdd))
            {
                var selectedTour = tourDataRepository.SelectedActiveTour;
                if (selectedTour != null)
                {
                    tours = new List<ITour>() {selectedTour};
                }
                await ScanToAddAsync(tours, args.Value);
                RaiseScanCompletedEvent(source, args.Value);
                return;  
            }

            if (IsMasterLabel(args.Value) && !CheckScanningState(ScanningStates.ScanningMaster))
            {
                await ScanMasterAsync(tours, args.Value);
                RaiseScanCompletedEvent(source, args.Value);
                return;
            }

            await StandardScanAsync(tours, args.Value);
            RaiseScanCompletedEvent(source, args.Value);
        }

        /// <summary>
        /// Posted after every routed scan, including routes that ended in a notification. It is not
        /// posted for scans dropped at the start or for a missing tour list.
        /// </summary>
        private void RaiseScanCompletedEvent(object source, string code)
        {
            log.Debug($"ScannerOnScanCompleted scanner {source} status {code}");
            AdvancedEventHandler.PostEvent(ScanCompleted, source, new ValueEventArgs<string>(code));
        }

        private async Task ScanMasterAsync(IEnumerable<ITour> tours, string code)
        {
            // The flag and CurrentMaster are set before the station search. The chosen station is,
            // in tour order, the first tour's first loading or unloading station that is not
            // completed.
            AddState(ScanningStates.ScanningMaster);
            CurrentMaster = code;

            var station = tours
                .Select(tour => tour.Stations.FirstOrDefault(s => !stationStatusHelper.IsCompleted(s) && (s.Type == StationType.Loading || s.Type == StationType.Unloading)))
                .FirstOrDefault(s => s != null);
            
            // When no station is found, master mode is undone at once so later scans are not
            // routed as master scans.
            if (station == null)
            {
                log.Warn("No valid station found.");
                CurrentMaster = null; 
                RemoveState(ScanningStates.ScanningMaster);
                notificationManager.BarcodeNotification(BarcodeNotificationKind.NoValidStation, code, null);
                return;    
            }

            // At a loading station the master label page opens and gathers the pallets scanned
            // next (the master stays current); at an unloading station the labels carrying the
            // master are set at once.
            if (station.Type == StationType.Loading)
            {
                notificationManager.BarcodeNotification(BarcodeNotificationKind.StartFromUnloading, CurrentMaster, null);
            }
            else
            {
                // Collects the codes of labels tagged with this master, both on the associated
                // loading stations and on this station; the HashSet reduces them to distinct
                // codes.
                var ssccs = station.AssociatedStations.Where(s => s.Type == StationType.Loading)
                    .SelectMany(s => s.Positions).SelectMany(p => p.SsccCodes).Where(s => s != null && s.Code != null &&  s.Master == CurrentMaster);

                var result = station.Positions
                    .SelectMany(p => p.SsccCodes)
                    .Where(s => s !=null && s.Code != null && s.Master == CurrentMaster);

                HashSet<string> distinctCodes = new HashSet<string>();
                foreach (ISscc distinct in ssccs.Union(result))
                {
                    if (!distinctCodes.Contains(distinct.Code))
                    {
                        distinctCodes.Add(distinct.Code);
                    }
                }

                // Every label at this station whose code is in the set is marked with the master.
                // The match is by code only, so labels whose own Master differs are marked too.
                foreach (ISscc sscc in station.Positions.SelectMany(p => p.SsccCodes))
                {
                    if (distinctCodes.Contains(sscc.Code))
                    {
                        await SetScanStatusAsync(sscc, CurrentMaster, true, false);
                    }
                }
                
                CurrentMaster = null;
                RemoveState(ScanningStates.ScanningMaster);
                // The notice reflects whether any label carried the master, not how many labels
                // were updated.
                if (!distinctCodes.Any())
                {
                    notificationManager.BarcodeNotification(BarcodeNotificationKind.MasterNotFound, code, null);
                }
                else
                {
                    notificationManager.BarcodeNotification(BarcodeNotificationKind.MasterAssigned, code, null);
                }
                
            }
        }

        private async Task ScanToAddAsync(IEnumerable<ITour> tours, string code)
        {
            // Creates a label at CurrentPosition for an unknown code. Nothing happens without a
            // position or when its station has PreventScan set. The Create entry of the loading
            // configuration supplies the status.
            if (CurrentPosition == null || CurrentPosition.Station.PreventScan == true)
            {
                return;
            }

            ISccConfiguration[] configurations = Configuration.SsccLoadingConfiguration;
            ISccConfiguration config = configurations?.FirstOrDefault(
                c => c.ScanType == SsccConfigurationType.Create);

            if (configurations == null || config == null)
            {
                log.Error("SetScanningCode no scan code");
                notificationManager.BarcodeNotification(BarcodeNotificationKind.NoTourFound, code, null);
                return;
            }

            // The existence check covers all stations, without the scanning-allowed filter of
            // FindSsccByCode. A known code only becomes LastSscc, with its loading-station copy
            // preferred.
            var candidates = new List<ISscc>();
            foreach (ITour tour in tours)
            {
                candidates.AddRange(tour.Stations.SelectMany(s => s.Positions).SelectMany(p => p.SsccCodes)
                    .Where(c => c.Code == code).ToList());
            }

            if (candidates.Any())
            {
                LastSscc = candidates.FirstOrDefault(s => s.Position.Station.Type == StationType.Loading)
                           ?? candidates.First();
                log.Debug("ScanCode found " + code);
                notificationManager.BarcodeNotification(BarcodeNotificationKind.CodeAlreadKnown, code, null);
                return;
            }

            // This temporary label exists only for the checklist prompt. The stored label returned
            // by AddScanningCodeAsync replaces LastSscc.
            var scanToAddSsccCode = new Sscc
            {
                Code = code,
                Position = CurrentPosition
            };

            var checklist = await notificationManager.CheckSsccChecklistAsync(scanToAddSsccCode, config.SsccStatusNumber);
            if (checklist)
            {
                LastSscc = await tourDataRepository.AddScanningCodeAsync(CurrentPosition, code, config, CurrentMaster);
                notificationManager.BarcodeNotification(BarcodeNotificationKind.Done, code, LastSscc);
            }
        }

        private async Task StandardScanAsync(IEnumerable<ITour> tours, string code)
        {
            var sscc = FindSsccByCode(tours, code);

            if (sscc == null)
            {
                notificationManager.BarcodeNotification(BarcodeNotificationKind.NoMasterScanned, code, null);
                return;
            }

            LastSscc = sscc;
            // Without an active master the label's own master is passed, so the same-master test
            // always holds. Example: label master "A" whose status already equals the config
            // status is reported as AlreadyDone.
            await SetScanStatusAsync(sscc, CurrentMaster ?? sscc.Master, true, false);
        }

        private void ScannerOnScannerStatusChanged(object source, ValueEventArgs<ScannerStatus> args)
        {
            log.Debug($"ScannerOnScannerStatusChanged scanner status {args.Value}");
            // Losing the scanner re-runs the enable check.
            if (args.Value == ScannerStatus.NoScanner)
            {
                CheckScanners();
            }
            else
            {
                // Any status other than NoScanner needs no action here.
                log.Debug($"ScannerOnScannerStatusChanged no action for status {args.Value}");
            }
        }

        private void CheckScanners()
        {
            // Runs on the thread pool, so lifecycle callers do not wait for the scanner manager.
            // Scanners are enabled only when the app is in the foreground and
            // SsccConfigurationActive is true; a null configuration gives false.
            Task.Run(
                () =>
                {
                    bool enabled;
                    lock (locker)
                    {
                        log.Debug($"CheckScanners foreground {foreground} enabled {Configuration?.SsccConfigurationActive == true}");
                        enabled = foreground ? Configuration?.SsccConfigurationActive == true : false;
                    }

                    scannerManager.IsEnabled = enabled;
                });
        }
    }
}
