/*
 * Keeps the in-memory tour, station, position and SSCC objects of the current vehicle session in
 * step with status records written to the local database. Most public methods first change the
 * objects, then inside database.RunAsync write tour, station or generic statuses, send or attach
 * checklist data, and call TriggerChangesAsync so the change trigger announces a data refresh.
 * Station status changes go through SetStationStatusInternalAsync. That method can accept waiting
 * generic statuses, clear checklists and reset statuses when a station returns to Untouched, and
 * check each position and SSCC for unsent checklist data. Order-item and SSCC generic statuses
 * that are still Waiting can be replaced or removed, and the matching session objects are removed
 * with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <inheritdoc/>
    internal class TourDataRepository : ITourDataRepository
    {
        /// <summary>
        /// One logger shared by all instances; the static UpdateStationStatus needs it too.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(TourDataRepository));

        /// <summary>
        /// Source of the vehicle session, its tours, the configuration and the refresh event.
        /// </summary>
        private readonly IDataRepository dataRepository;
        /// <summary>
        /// Holds the tour, station and generic status sets that status records are written to.
        /// </summary>
        private readonly IDatabase database;
        private readonly IDataRepositoryChangeTrigger changeTrigger;
        private readonly IDrivingStatus drivingStatus;
        private readonly ICheckListHelper checkListHelper;
        private readonly IGps gpsProvider;
        /// <summary>
        /// Backing field of SelectedActiveTour. The getter drops it once the tour is no longer
        /// Active.
        /// </summary>
        private ITour selectedActiveTour;

        /// <summary>Initializes a new instance of the <see cref="TourDataRepository"/> class.</summary>
        /// <param name="changeTrigger">the change trigger.</param>
        /// <param name="dataRepository">the data repository.</param>
        /// <param name="database">the database.</param>
        /// <param name="drivingStatus">the driving status.</param>
        /// <param name="checkListHelper">the checkList helper.</param>
        /// <param name="gpsProvider">the GPS provider.</param>
        public TourDataRepository(IDataRepositoryChangeTrigger changeTrigger, IDataRepository dataRepository, IDatabase database, IDrivingStatus drivingStatus, ICheckListHelper checkListHelper, IGps gpsProvider)
        {
            this.dataRepository = dataRepository;
            this.database = database;
            this.drivingStatus = drivingStatus;
            this.checkListHelper = checkListHelper;
            this.changeTrigger = changeTrigger;
            this.gpsProvider = gpsProvider;
        }

        /// <inheritdoc/>
        public event EventHandler<SynchronizationEventArgs> DataRefreshed
        {
            // Handlers are stored on the data repository's event, not on this class, so adding or
            // removing one here has the same effect as doing it there.
            add
            {
                this.dataRepository.DataRefreshed += value;
            }

            remove
            {
                this.dataRepository.DataRefreshed -= value;
            }
        }

        /// <inheritdoc />
        public IEnumerable<ITour> ActiveTours => this.AccessTourData().Where(t => t.Status.Equals(TourStatus.Active));

        /// <inheritdoc />
        public IInTouchConfiguration Configuration => this.dataRepository.Configuration;

        /// <inheritdoc />
        public ITour SelectedActiveTour
        {
            get
            {
                // The selection is checked on each read. A tour that has left Active since it was
                // selected is forgotten, so the getter returns null from then on.
                if (this.selectedActiveTour != null && !this.selectedActiveTour.Status.Equals(TourStatus.Active))
                {
                    this.selectedActiveTour = null;
                }

                return this.selectedActiveTour;
            }

            set
            {
                this.selectedActiveTour = value;
            }
        }
        
        /// <inheritdoc />
        public IEnumerable<ITour> AccessTourData()
        {
            // With no vehicle session, the null-conditional chain gives null and the result is an
            // empty sequence. Canceled, Completed and Rejected tours are left out. Where is lazy,
            // so each enumeration reads the current statuses again.
            return this.dataRepository.VehicleSession?.Vehicle.Tours.Where(t => t.Status != TourStatus.Canceled && t.Status != TourStatus.Completed && t.Status != TourStatus.Rejected) ?? Enumerable.Empty<ITour>();
        }

        /// <inheritdoc />
        public async Task AcknowledgeTourAsync(int tourId)
        {
            // Only a tour that still needs confirmation matches. An unknown id, or a tour that was
            // already acknowledged, makes the call do nothing.
            var tour = this.dataRepository.VehicleSession?.Vehicle.Tours.FirstOrDefault(t => t.NeedsConfirmation && t.Id == tourId);
            if (tour != null)
            {
                log.Debug($"AcknowledgeTour tourid:{tourId} status:{tour.Status}");
                // The flag is cleared before the database work, so a second call for the same tour
                // finds no match and logs nothing more.
                tour.NeedsConfirmation = false;

                await this.database.RunAsync(
                    async () =>
                    {
                        // The tour's current status is logged again, with acknowledgement set and
                        // no checklist.
                        await this.LogTourStatusAsync(tourId, tour.Status, true, null);
                        await this.TriggerChangesAsync();
                    });
            }
        }

        /// <inheritdoc />
        public async Task SetTourStatusAsync(ITour tour, TourStatus newTourStatus)
        {
            log.Debug($"SetTourStatus tourid:{tour.Id} status:{newTourStatus}");

            // Setting the status the tour already has writes nothing and only logs a warning.
            if (tour.Status != newTourStatus)
            {
                var tourId = tour.Id;
                // Acknowledgement is true only when a tour that still needs confirmation is
                // accepted.
                var acknowledgement = newTourStatus.Equals(TourStatus.Accepted) && tour.NeedsConfirmation;
                // ReadyForTakeover is never stored on the tour. For example, an Active tour set to
                // ReadyForTakeover becomes Accepted here, while newTourStatus is still
                // ReadyForTakeover below, so LogTourStatusAsync writes a TourResetStatus.
                tour.Status = newTourStatus.Equals(TourStatus.ReadyForTakeover) ? TourStatus.Accepted : newTourStatus;

                await this.database.RunAsync(
                    async () =>
                    {
                        // Reset all stations and allow new station status again if the tour is made ready for takeover.
                        IChecklistStorage checklistStorage = null;
                        // The switch uses the requested status, not the one stored on the tour.
                        // Statuses other than the three listed get no checklist storage.
                        switch (newTourStatus)
                        {
                            case TourStatus.ReadyForTakeover:
                                // Each station goes back to Untouched through the internal path.
                                // That clears its checklist storages, resets its waiting generic
                                // statuses and sets its status, without writing a station status
                                // record.
                                foreach (IStation station in tour.Stations)
                                {
                                    // Cleared first so the station can receive new statuses again
                                    // after the takeover.
                                    station.PreventNewStatus = false;
                                    await this.SetStationStatusInternalAsync(station, StationStatus.Untouched, null, false);
                                }

                                // After the stations are reset, the tour's own checklist storage
                                // is cleared as well.
                                await this.checkListHelper.ClearChecklistStorageAsync(this.checkListHelper.GetNewChecklistStorage(tour, false));
                                break;

                            case TourStatus.Active:
                                // Active and Completed differ only in the flag passed to
                                // GetNewChecklistStorage.
                                checklistStorage = this.checkListHelper.GetNewChecklistStorage(tour, false);
                                break;

                            case TourStatus.Completed:
                                checklistStorage = this.checkListHelper.GetNewChecklistStorage(tour, true);
                                break;
                        }

                        // The lookup filters on the session tour's current status. If the session
                        // holds this same tour instance and it is now Completed, it is filtered
                        // out, localTour is null, and its checklist stays attached to the tour
                        // status record.
                        var localTour = this.AccessTourData().FirstOrDefault(t => t.Id == tourId);
                        // Only a different instance with the same id needs its status copied.
                        if (localTour != null && localTour != tour)
                        {
                            // Update the actual status of the tour instance which is displayed
                            localTour.Status = tour.Status;
                        }

                        // A checklist in the JsonAndXmlBase64Encoded format is sent as a separate
                        // business-object checklist keyed by CarloTourNr, with the station and
                        // position numbers passed as zero.
                        if (localTour != null && checklistStorage != null && checklistStorage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.JsonAndXmlBase64Encoded)
                        {
                            await this.checkListHelper.SendBusinessObjectRelatedGeneralChecklistAsync(checklistStorage, localTour.CarloTourNr, 0, 0, true, true);

                            // The checklist was sent on its own, so it is not attached to the tour status.
                            checklistStorage = null;
                        }

                        // The requested status is logged, not tour.Status. This is what turns
                        // ReadyForTakeover into a reset record.
                        await this.LogTourStatusAsync(tourId, newTourStatus, acknowledgement, checklistStorage);

                        await this.TriggerChangesAsync();
                    });
            }
            else
            {
                log.Warn($"SetTourStatus the same status set tourid:{tour.Id} status:{newTourStatus}");
            }
        }

        /// <inheritdoc />
        public Task SetStationStatusAsync(IStation station, StationStatus newStationStatus, string textInfo, bool isLastManual, bool checklist)
        {
            // The caller's station instance is updated before RunAsync is entered.
            // SetStationStatusInternalAsync applies the same update again and copies it to the
            // session's station instance.
            UpdateStationStatus(station, newStationStatus);

            return this.database.RunAsync(
                async () =>
                {
                    await this.SetStationStatusInternalAsync(station, newStationStatus, textInfo, isLastManual);

                    // Store the checklist only when a checklist is provided.
                    var checklistStorage = checklist ? this.checkListHelper.GetNewChecklistStorage(station) : null;

                    // An Untouched status becomes a StationResetStatus. Any other status becomes a
                    // station status record that carries textInfo as DetailXml.
                    await this.LogStationStatusAsync(station, newStationStatus, textInfo, checklistStorage);
                    await this.TriggerChangesAsync();
                });
        }

        /// <inheritdoc />
        public Task SetErrorStatusAsync(IStation station, string errorText, bool setTourStopIncomplete, IChecklist checklist)
        {
            // Error sets ProblemReported on the station right away.
            UpdateStationStatus(station, StationStatus.Error);

            return this.database.RunAsync(
                async () =>
                {
                    // isLastManual is false here, so waiting generic statuses of the station are
                    // not accepted.
                    await this.SetStationStatusInternalAsync(station, StationStatus.Error, errorText, false);

                    // Store the irregularity (problem feedback) checklist if it is provided.
                    var checklistStorage = checklist != null ? this.checkListHelper.GetNewChecklistStorage(station, checklist) : null;

                    // The error text is stored as the DetailXml of the station status record.
                    await this.LogStationStatusAsync(station, StationStatus.Error, errorText, checklistStorage);
                    await this.TriggerChangesAsync();
                });
        }

        /// <inheritdoc />
        public ITourStorage GetTourStorage(IStation station)
        {
            // Looks up the storage by the id of the station's tour, so the station must have a
            // tour.
            return this.database.GetTourStorage(station.Tour.Id);
        }

        /// <inheritdoc />
        public ITourStorage GetTourStorage(int tourId)
        {
            return this.database.GetTourStorage(tourId);
        }

        /// <inheritdoc/>
        public ILoadingUnitsStorage GetLoadingUnitsStorage(IStation station)
        {
            // Loading-unit storage is kept per station id.
            return this.database.GetLoadingUnitsStorage(station.Id);
        }
        
        /// <inheritdoc />
        public async Task<ISscc> AddScanningCodeAsync(IPosition position, string sscc, ISccConfiguration config, string master)
        {
            // config must not be null; its scan status number is read here and below.
            log.Debug($"AddScanningCode Position:{position} sscc {sscc} code {config.SsccStatusNumber}");

            // A temporary Sscc bound to the position. It is used only to look up checklist
            // storage; the value returned comes from position.SsccCodes.
            Sscc scanningCode = new Sscc
            {
                Code = sscc,
                Position = position
            };

            // The GPS position is read once and is only used when a new status has to be created.
            var gps = this.gpsProvider.Position.ToTuple();
            // An existing AddSsccStatus is reused when one matches the item and the code and the
            // position already holds the code. Otherwise a new status is made for the current session.
            AddSsccStatus status = this.database.GenericStatuses.Values.OfType<AddSsccStatus>().FirstOrDefault(s => s.ItemGuid == position.ItemGuid && s.Code == sscc && position.SsccCodes.Any(ss => ss.Code == sscc)) ?? new AddSsccStatus(this.dataRepository.VehicleSession.SessionId, gps);

            // These fields are set whether the status was reused or newly created. ItemGuid.Value
            // throws when the position has no item guid.
            status.StationId = position.StationId;
            status.ItemGuid = position.ItemGuid.Value;
            status.Code = sscc;
            status.ScanStatus = config.SsccStatusNumber;
            status.TransportStatus = config.TransportStatusNumber;
            status.Master = master;

            // Checklist data is attached only once. Marking the storage Sent stops CheckSsccsAsync
            // from sending the same data again later.
            var storage = this.checkListHelper.GetNewChecklistStorage(scanningCode, config.SsccStatusNumber);
            if (storage != null && storage.Valid && !storage.Sent)
            {
                storage.Sent = true;
                status.CustomData = await storage.GenerateCustomDataJsonAsync();
            }

            status.Update(this.dataRepository.VehicleSession);
            // Null when the position does not hold this code in its SsccCodes.
            ISscc addedSscc = position.SsccCodes.FirstOrDefault(s => s.Code == sscc);

            // Writes the status and triggers a refresh without synchronization.
            await this.LogSsccAddStatusAsync(status);
            return addedSscc;
        }

        /// <inheritdoc />
        public Task SetScanningCodeAsync(ISscc sscc, ISccConfiguration config, string master)
        {
            log.Debug($"SetScanningCode Position:{sscc.Position.PosNumber} {sscc.Position.ItemGuid} code {sscc.Code} current status:{sscc.Status} incoming status:{config.SsccStatusNumber}");

            // The session object is updated first. LogSsccStatusAsync then reads the new Status
            // and Master from it.
            sscc.Status = config.SsccStatusNumber;
            sscc.Master = master;

            // Any waiting scanned status for the same station, item and code is replaced by one
            // built from this call.
            return this.LogSsccStatusAsync(sscc, config, this.checkListHelper.GetNewChecklistStorage(sscc, config.SsccStatusNumber));
        }

        /// <inheritdoc />
        public Task DeleteScanningCodeAsync(ISscc sscc)
        {
            log.Debug($"DeleteScanningCode Position:{sscc.Position.PosNumber} {sscc.Position.ItemGuid} code {sscc.Code} current status:{sscc.Status}");

            return this.database.RunAsync(async () =>
            {
                // Only statuses still Waiting are removed. Statuses already moved on stay in the
                // set.
                var status = this.database.GenericStatuses.Values.OfType<AddSsccStatus>().FirstOrDefault(s => s.ItemGuid == sscc.Position.ItemGuid && s.Code == sscc.Code && s.TransferStatus == StatusState.Waiting);
                if (status != null)
                {
                    log.Error($"DeleteOrderItem AddSsccStatus status removed {status.StatusId}");
                    this.database.GenericStatuses.Remove(status.StatusId);
                }

                // ToList takes a copy first, so entries can be removed from the set while
                // iterating.
                var statusesToRemove = this.database.GenericStatuses.Values.OfType<SsccScannedStatus>().Where(s => s.ItemGuid == sscc.Position.ItemGuid && s.Code == sscc.Code && s.TransferStatus == StatusState.Waiting).ToList();
                foreach (var item in statusesToRemove)
                {
                    log.Error($"DeleteOrderItem SsccScannedStatus status removed {item.StatusId}");
                    this.database.GenericStatuses.Remove(item.StatusId);
                }

                // One save covers all the removals above.
                await this.database.GenericStatuses.SaveAsync();

                // A position without an item guid is matched with Guid.Empty. Matching codes are
                // removed from every station of the tour, not only this one.
                this.DeleteSsccSession(sscc.Position.Station, sscc.Position.ItemGuid.GetValueOrDefault(), sscc.Code);
                // The refresh is triggered without synchronization.
                await this.TriggerChangesAsync(false);
            });
        }

        /// <inheritdoc />
        public IPosition CreateOrderItem(IStation station)
        {
            // A fresh guid identifies the item in later order-item statuses. EditAllowed is true,
            // so UpdateOrderItemAsync and DeleteOrderItemAsync accept the item.
            Position position = new Position
            {
                ItemGuid = Guid.NewGuid(),
                EditAllowed = true
            };
            position.UpdateParent(station);
            return position;
        }

        /// <inheritdoc />
        public async Task UpdateOrderItemAsync(IPosition position, string selectedArticle, string selectedPackaging, int amount, IStation unloadStation)
        {
            log.Debug($"UpdateOrderItem Position:{position.ItemGuid} station {position.Station.Id} selectedArticle {selectedArticle} selectedPackaging {selectedPackaging} amount {amount} unloadStation {unloadStation?.Id}");

            // A null or false EditAllowed refuses the change; it is logged and nothing is written.
            if (position.EditAllowed != true)
            {
                log.Error("Edit not allowed");
                return;
            }

            var gps = this.gpsProvider.Position.ToTuple();
            // At most one waiting status per item is reused. Repeated edits before transfer
            // overwrite the same status instead of queuing several.
            UpdateOrderItemStatus status = this.database.GenericStatuses.Values.OfType<UpdateOrderItemStatus>().FirstOrDefault(s => s.ItemGuid == position.ItemGuid && s.TransferStatus == StatusState.Waiting) ?? new UpdateOrderItemStatus(this.dataRepository.VehicleSession.SessionId, gps);

            status.StationId = position.StationId;
            status.ItemGuid = position.ItemGuid.Value;
            status.Amount = amount;
            status.Content = selectedArticle;
            status.Package = selectedPackaging;
            // Without an unload station, the first associated station of the position's station is
            // used. First throws when that list is empty.
            status.UnloadingStationId = unloadStation?.Id ?? position.Station.AssociatedStations.First().Id;
            status.Update(this.dataRepository.VehicleSession);

            // The status is added inside RunAsync and a refresh without synchronization follows.
            await this.LogUpdateOrderItemAsync(status);
        }

        /// <inheritdoc />
        public async Task DeleteOrderItemAsync(IPosition position)
        {
            log.Debug($"DeleteOrderItem Position:{position.ItemGuid} station {position.Station.Id}");

            // Same rule as for updates: only positions with EditAllowed true can be deleted.
            if (position.EditAllowed != true)
            {
                log.Error("DeleteOrderItem Delete not allowed");
                return;
            }

            await this.database.RunAsync(
                async () =>
                {
                    // Only one waiting order-item status is looked up and removed for the item.
                    var status = this.database.GenericStatuses.Values.OfType<UpdateOrderItemStatus>().FirstOrDefault(s => s.ItemGuid == position.ItemGuid && s.TransferStatus == StatusState.Waiting);
                    if (status != null)
                    {
                        log.Debug($"DeleteOrderItem status removed {status.StatusId}");
                        this.database.GenericStatuses.Remove(status.StatusId);
                    }

                    // Every position with this item guid is removed from all stations of the tour.
                    // The refresh afterwards is without synchronization.
                    this.DeleteOrderItemInSession(position.Station, position.ItemGuid.GetValueOrDefault());
                    await this.TriggerChangesAsync(false);
                });
        }

        /// <inheritdoc />
        public async Task UpdateDrivingStatusAsync(DrivingStateAction drivingStateAction)
        {
            // Without a driving status service, every action is ignored.
            if (this.drivingStatus != null)
            {
                // The four state actions are stamped with the current local time.
                // WaitingForUserInput only asks for the driving state dialog, and any other value
                // does nothing.
                switch (drivingStateAction)
                {
                    case DrivingStateAction.Driving:
                        await this.drivingStatus.SetCurrentDrivingStateAsync(DrivingState.Driving, DateTimeOffset.Now);
                        break;
                    case DrivingStateAction.Stopping:
                        await this.drivingStatus.SetCurrentDrivingStateAsync(DrivingState.Stopping, DateTimeOffset.Now);
                        break;
                    case DrivingStateAction.WorkingWhileDriving:
                        await this.drivingStatus.SetCurrentDrivingStateAsync(DrivingState.WorkingWhileDriving, DateTimeOffset.Now);
                        break;
                    case DrivingStateAction.OutOfService:
                        await this.drivingStatus.SetCurrentDrivingStateAsync(DrivingState.OutOfService, DateTimeOffset.Now);
                        break;
                    case DrivingStateAction.WaitingForUserInput:
                        this.drivingStatus.RequestDrivingStateDialog();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <inheritdoc />
        public Task TriggerChangesAsync(bool withSynchronization = true)
        {
            // Runs synchronously and hands back a completed task. Tour and station changes use the
            // default, true, while SSCC and order-item changes pass false.
            this.changeTrigger.TriggerDataRefreshed(withSynchronization);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Error sets ProblemReported and Untouched clears it; other statuses leave it unchanged.
        /// The status itself is only replaced when IsVisible holds for it, so a status that is not
        /// visible can still change ProblemReported while Status stays as it was.
        /// </summary>
        private static void UpdateStationStatus(IStation station, StationStatus newStationStatus)
        {
            log.Trace("++Update station status");

            if (newStationStatus == StationStatus.Error)
            {
                station.ProblemReported = true;
            }
            else if (newStationStatus == StationStatus.Untouched)
            {
                station.ProblemReported = false;
            }

            if (newStationStatus.IsVisible())
            {
                station.Status = newStationStatus;
            }

            log.Trace("--Update station status");
        }
        
        /// <summary>
        /// Shared by tour, station and error status changes. It changes objects and storages only;
        /// callers write the status record themselves.
        /// </summary>
        private async Task SetStationStatusInternalAsync(IStation station, StationStatus newStationStatus, string textInfo, bool isLastManual)
        {
            log.Trace("++Set station status");

            // For the last manual status, the station's waiting generic statuses are switched to
            // Active.
            if (isLastManual)
            {
                await this.AcceptGenericStatusAsync(station.Id);
            }

            // Untouched means the station is being reset. Checklist storage is cleared, waiting
            // generic statuses are removed, and the positions are cleared instead of sent.
            bool clear = newStationStatus == StationStatus.Untouched;
            if (clear)
            {
                await this.checkListHelper.ClearChecklistStorageAsync(this.checkListHelper.GetNewChecklistStorage(station));
                await this.ResetGenericStatusAsync(station);
            }

            // Runs for every status. With clear false, it sends the unsent checklist data of
            // positions and SSCCs.
            await this.CheckPositionAsync(station, clear);

            // Update the station instance held by the local tour data as well.
            var tour = this.AccessTourData().FirstOrDefault(t => t.Id == station.TourId);
            // A station id is looked for only inside the tour with the station's TourId. A tour
            // that is Completed, Canceled or Rejected is not searched.
            var tourStation = tour?.Stations.FirstOrDefault(s => s.Id == station.Id);
            // A separate instance held by the session tour gets the same update, so both copies
            // agree.
            if (tourStation != null && tourStation != station)
            {
                UpdateStationStatus(tourStation, newStationStatus);
            }

            log.Debug($"SetStationStatusTask tourid:{station.Tour.Id} {station} status:{newStationStatus} {textInfo}");
            // Applied to the caller's instance last, after any checklist data was sent.
            UpdateStationStatus(station, newStationStatus);
           
            log.Trace("--Set station status");
        }

        /// <summary>
        /// Writes one tour record. The GPS position at the time of the call is attached.
        /// </summary>
        private async Task LogTourStatusAsync(int tourId, TourStatus status, bool acknowledgement, IChecklistStorage checklistStorage)
        {
            log.Debug($"LogTourStatus tourid:{tourId} {status} {acknowledgement}");
            var gps = this.gpsProvider.Position.ToTuple();
            // ReadyForTakeover is written as an Active TourResetStatus in the generic statuses. No
            // tour status record is made and no driving action follows.
            if (status == TourStatus.ReadyForTakeover)
            {
                TourResetStatus statusItem = new TourResetStatus(this.dataRepository.VehicleSession.SessionId, gps)
                {
                    TourId = tourId,
                    TransferStatus = StatusState.Active
                };

                await this.database.GenericStatuses.AddAsync(statusItem);
            }
            else
            {
                // The tour set creates the record, and the fields below fill it.
                ITourStatusEx tourStatus = this.database.TourSet.Create(gps);
                tourStatus.Status = status;
                tourStatus.TourId = tourId;
                tourStatus.Timestamp = DateTimeOffset.Now;
                tourStatus.Acknowledgment = acknowledgement;

                // Checklist data is attached only when valid and not yet sent. Sent is not set
                // here.
                if (checklistStorage != null && checklistStorage.Valid && !checklistStorage.Sent)
                {
                    tourStatus.CustomData = await checklistStorage.GenerateCustomDataJsonAsync();
                }

                await this.database.TourSet.AddAsync(tourStatus);

                // Trigger driving status action (semi automatic driving state logging).
                var configuration = this.dataRepository.Configuration;
                // Without a configuration, no driving state is logged. Only Active and Completed
                // map to a configured action.
                if (configuration != null)
                {
                    switch (status)
                    {
                        case TourStatus.Active:
                            await this.UpdateDrivingStatusAsync(configuration.DrivingActionTourStart);
                            break;
                        case TourStatus.Completed:
                            await this.UpdateDrivingStatusAsync(configuration.DrivingActionTourEnd);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Untouched writes a StationResetStatus. Any other status writes a station status record.
        /// </summary>
        private async Task LogStationStatusAsync(IStation station, StationStatus status, string detailXml, IChecklistStorage checklistStorage)
        {
            var gps = this.gpsProvider.Position.ToTuple();

            log.Debug($"LogStationStatus station = id:{station.Id} ta:{station.TaNr} type:{station.Type} status: {status} detailXml {detailXml} checkList {checklistStorage}");
            // Created before the branch; only the non-Untouched branch fills it and adds it.
            IStationStatusEx stationStatus = this.database.StationSet.Create(gps);
            // The reset record is marked Active right away and is added to the generic statuses.
            if (status == StationStatus.Untouched)
            {
                StationResetStatus statusItem = new StationResetStatus(this.dataRepository.VehicleSession.SessionId, gps)
                {
                    StationId = station.Id,
                    TransferStatus = StatusState.Active
                };

                await this.database.GenericStatuses.AddAsync(statusItem);
            }
            else
            {
                stationStatus.Timestamp = DateTimeOffset.Now;
                stationStatus.DetailXml = detailXml;
                stationStatus.StationId = station.Id;
                stationStatus.Status = status;
                stationStatus.TourId = station.Tour.Id;
                // A null PreventNewStatus is written as false.
                stationStatus.PreventNewStatus = station.PreventNewStatus.GetValueOrDefault();

                if (checklistStorage != null && checklistStorage.Valid && !checklistStorage.Sent)
                {
                    // JsonAndXmlBase64Encoded checklists are sent on their own, keyed by the
                    // station's TaNr with position zero. Other formats are embedded as CustomData.
                    if (checklistStorage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.JsonAndXmlBase64Encoded)
                    {
                        await this.checkListHelper.SendBusinessObjectRelatedGeneralChecklistAsync(checklistStorage, 0, station.TaNr, 0, true, true);
                    }
                    else
                    {
                        stationStatus.CustomData = await checklistStorage.GenerateCustomDataJsonAsync();
                    }
                }

                // The cast requires the concrete Station type and throws InvalidCastException for
                // any other IStation.
                stationStatus.LoadingUnitsExchange = ((Station)station).SerializeLoadingUnitExchange();

                await this.database.StationSet.AddAsync(stationStatus);
            }
        }
        
        /// <summary>
        /// Adds the status inside RunAsync, then triggers a refresh without synchronization.
        /// </summary>
        private Task LogSsccAddStatusAsync(AddSsccStatus status)
        {
            return this.database.RunAsync(
                async () =>
                {
                    await this.database.GenericStatuses.AddAsync(status);

                    log.Debug($"LogSsccAddStatus station = StatusId:{status.StatusId} SessionId:{status.SessionId} StationId:{status.StationId} ItemGuid: {status.ItemGuid} Code {status.Code} ScanStatus {status.ScanStatus}");

                    await this.TriggerChangesAsync(false);
                });
        }
        
        /// <summary>
        /// Called from SetScanningCodeAsync and from CheckSsccsAsync. In both cases the status,
        /// code and master are taken from the sscc object, not from config.
        /// </summary>
        private Task LogSsccStatusAsync(ISscc sscc, ISccConfiguration config, IChecklistStorage storage)
        {
            return this.database.RunAsync(
                async () =>
                {
                    var gps = this.gpsProvider.Position.ToTuple();

                    // Waiting scanned statuses for the same station, item and code are removed
                    // first, so at most one waits per code. The copy made by ToList allows
                    // removing entries while iterating.
                    var oldStatuses = this.database.GenericStatuses.Values.OfType<SsccScannedStatus>().Where(s => s.StationId == sscc.Position.Station.Id && s.ItemGuid == sscc.Position.ItemGuid.Value && s.Code == sscc.Code && s.TransferStatus == StatusState.Waiting).ToList();
                    foreach (var oldStatus in oldStatuses)
                    {
                        this.database.GenericStatuses.Remove(oldStatus.StatusId);
                    }

                    var status = new SsccScannedStatus(this.dataRepository.VehicleSession.SessionId, gps)
                    {
                        Status = (int)sscc.Status,
                        TransportStatus = config.TransportStatusNumber,
                        ItemGuid = sscc.Position.ItemGuid.Value,
                        StationId = sscc.Position.Station.Id,
                        Code = sscc.Code,
                        Master = sscc.Master
                    };

                    if (storage != null && storage.Valid && !storage.Sent)
                    {
                        log.Debug($"CheckSsccs SSCC values not sent Sscc: {sscc.Position.PosNumber} TA: {sscc.Position.TransportOrderNumber} SSCC: {sscc.Code}");
                        // Marked Sent before the data is generated, so later checks skip this
                        // storage.
                        storage.Sent = true;
                        status.CustomData = await storage.GenerateCustomDataJsonAsync();
                    }

                    status.Update(this.dataRepository.VehicleSession);
                    await this.database.GenericStatuses.AddAsync(status);

                    log.Debug($"LogSsccStatus station = StatusId:{status.StatusId} SessionId:{status.SessionId} Code:{status.Code} ItemGuid: {status.ItemGuid} Status {status.Status}");
                    await this.TriggerChangesAsync(false);
                });
        }

        /// <summary>
        /// Adds the order-item status inside RunAsync, then triggers a refresh without
        /// synchronization.
        /// </summary>
        private Task LogUpdateOrderItemAsync(UpdateOrderItemStatus status)
        {
            return this.database.RunAsync(
                async () =>
                {
                    await this.database.GenericStatuses.AddAsync(status);

                    log.Debug($"LogUpdateOrderItem station = StatusId:{status.StatusId} SessionId:{status.SessionId} StationId:{status.StationId} ItemGuid: {status.ItemGuid} Package {status.Package} Content {status.Content} Amount {status.Amount} TransportOrder {status.UnloadingStationId}");

                    await this.TriggerChangesAsync(false);
                });
        }

        /// <summary>
        /// The GPS position is read once and shared by every PositionInfo record of this call.
        /// </summary>
        private async Task CheckPositionAsync(IStation station, bool clear)
        {
            var gps = this.gpsProvider.Position.ToTuple();

            foreach (var position in station.Positions)
            {
                // SSCCs are handled before the position's own storage. This also happens when the
                // position has no storage.
                await this.CheckSsccsAsync(position, clear);

                // A position without checklist storage is skipped; the positions after it are
                // still checked.
                var storage = this.checkListHelper.GetNewChecklistStorage(position);
                if (storage == null)
                {
                    continue;
                }

                // On reset the storage is cleared whatever its state.
                if (clear)
                {
                    await storage.ClearStorageAsync();
                }
                else if (storage.Valid && !storage.Sent)
                {
                    // JsonAndXmlBase64Encoded checklists are sent on their own, keyed by TaNr and
                    // position number. A missing position number becomes zero.
                    if (storage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.JsonAndXmlBase64Encoded)
                    {
                        await this.checkListHelper.SendBusinessObjectRelatedGeneralChecklistAsync(storage, 0, station.TaNr, position.PosNumber.GetValueOrDefault(), true, true);
                    }
                    else
                    {
                        log.Debug($"CheckPosition position values not sent PosNum: {position.PosNumber} TA: {position.TransportOrderNumber}");

                        // Marked Sent before the data is generated. Empty data therefore still
                        // counts as sent, and no record is written for it.
                        storage.Sent = true;

                        string customData = await storage.GenerateCustomDataJsonAsync();

                        if (!string.IsNullOrWhiteSpace(customData))
                        {
                            IStationStatusEx stationStatus = this.database.StationSet.Create(gps);
                            stationStatus.Timestamp = DateTimeOffset.Now;
                            stationStatus.StationId = station.Id;
                            // A PositionInfo record carries position data for the station. Wab1
                            // gets the identifier from PositionEx.GetIdendifier, and Wab2 gets the
                            // transport order number as text.
                            stationStatus.Status = StationStatus.PositionInfo;
                            stationStatus.TourId = station.Tour.Id;
                            stationStatus.CustomData = customData;
                            stationStatus.Wab1 = PositionEx.GetIdendifier(position);
                            stationStatus.Wab2 = position.TransportOrderNumber.ToString();

                            await this.database.StationSet.AddAsync(stationStatus);
                        }
                    }
                }
                else
                {
                    // Reached when the storage is invalid or already sent.
                    log.Debug($"CheckPosition position {position.PosNumber}/{position.TransportOrderNumber} values Confirmed {storage.Confirmed} or valid {storage.Valid} or Sent {storage.Sent}");
                }
            }
        }

        private async Task CheckSsccsAsync(IPosition position, bool clear)
        {
            if (position == null)
            {
                return;
            }

            // Loading stations use the loading configurations, and every other type uses the
            // unloading ones. A missing vehicle or configuration gives null, and config below is
            // then null too.
            var ssccConfigurations = position.Station.Type == StationType.Loading ? position.Station.Tour.Vehicle?.Configuration?.SsccLoadingConfiguration : position.Station.Tour.Vehicle?.Configuration?.SsccUnloadingConfiguration;
            // Null entries in SsccCodes are skipped.
            foreach (var sscc in position.SsccCodes.Where(s => s != null))
            {
                var storage = this.checkListHelper.GetNewChecklistStorage(sscc, sscc.Status.GetValueOrDefault());
                // Chosen by the SSCC's current status. It can be null and is passed on to
                // LogSsccStatusAsync as it is.
                var config = ssccConfigurations?.FirstOrDefault(c => c.SsccStatusNumber == sscc.Status);

                // On reset only SSCCs with a storage are touched; those without one keep their
                // status.
                if (clear && storage != null)
                {
                    await storage.ClearStorageAsync();

                    var type = ssccConfigurations?.FirstOrDefault(c => c.SsccStatusNumber == sscc.Status)?.ScanType;
                    // The status is cleared unless no configuration matches or its scan type is
                    // LoadingManualUnloadingCheck. In those two cases the scanned status survives
                    // the reset.
                    if (type != null && type != SsccConfigurationType.LoadingManualUnloadingCheck)
                    {
                        sscc.Status = null;
                    }
                }
                else if (storage != null && storage.Valid && !storage.Sent)
                {
                    log.Debug($"CheckSsccs SSCC values not sent PosNum: {sscc.Position.PosNumber} TA: {sscc.Position.TransportOrderNumber} SSCC: {sscc.Code}");

                    // LogSsccStatusAsync marks the storage Sent and replaces any waiting scanned
                    // status for this code.
                    await this.LogSsccStatusAsync(sscc, config, storage);
                }
            }
        }

        /// <summary>
        /// Promotes the station's Waiting generic statuses to Active. Only properties change during
        /// the loop, so no copy is needed.
        /// </summary>
        private async Task AcceptGenericStatusAsync(int stationId)
        {
            log.Trace("++Accept generic status");
            bool changed = false;
            foreach (var genericStatus in this.database.GenericStatuses.Values.OfType<IStationReletedStatus>().Where(s => s.StationId == stationId && s.TransferStatus == StatusState.Waiting))
            {
                genericStatus.TransferStatus = StatusState.Active;
                changed = true;
            }

            // The set is saved only when at least one status was promoted.
            if (changed)
            {
                await this.database.GenericStatuses.SaveAsync();
            }

            log.Trace("--Accept generic status--");
        }
        
        private void DeleteOrderItemInSession(IStation station, Guid itemGuid)
        {
            // ToList takes a copy before positions are removed. The cast requires the concrete
            // Position type.
            foreach (var position in station.Tour.Stations.SelectMany(s => s.Positions).Where(p => p.ItemGuid == itemGuid).ToList())
            {
                ((Position)position).Remove();
            }
        }

        private void DeleteSsccSession(IStation station, Guid itemGuid, string code)
        {
            // Every Sscc with this code under positions carrying the item guid is removed, across
            // all stations of the tour. The list is copied before removal.
            foreach (var sscc in station.Tour.Stations.SelectMany(s => s.Positions).Where(p => p.ItemGuid == itemGuid).SelectMany(s => s.SsccCodes).Where(s => s.Code == code).ToList())
            {
                ((Sscc)sscc).Remove();
            }
        }

        /// <summary>
        /// Used when a station returns to Untouched. It drops the station's waiting generic
        /// statuses together with the session objects they created.
        /// </summary>
        private async Task ResetGenericStatusAsync(IStation station)
        {
            bool changed = false;

            // Copied with ToList because entries are removed from the set inside the loop.
            foreach (var genericStatus in this.database.GenericStatuses.Values.OfType<IStationReletedStatus>().Where(s => s.StationId == station.Id && s.TransferStatus == StatusState.Waiting).ToList())
            {
                switch (genericStatus)
                {
                    // An order item that was still waiting to be sent is removed from the session
                    // positions too.
                    case UpdateOrderItemStatus up:
                        this.DeleteOrderItemInSession(station, up.ItemGuid);
                        break;

                    // A scanned code that was still waiting to be sent is removed from the session
                    // positions too.
                    case AddSsccStatus addSsccStatus:
                        this.DeleteSsccSession(station, addSsccStatus.ItemGuid, addSsccStatus.Code);
                        break;

                    default:
                        break;
                }

                changed = true;
                // Every matched status is removed, including kinds that have no session objects to
                // clean up.
                this.database.GenericStatuses.Remove(genericStatus.StatusId);
            }

            // A single save after the loop, skipped when no status matched.
            if (changed)
            {
                await this.database.GenericStatuses.SaveAsync();
            }
        }
    }
}
