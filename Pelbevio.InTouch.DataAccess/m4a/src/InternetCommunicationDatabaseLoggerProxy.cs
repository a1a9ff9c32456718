/*
 * Extends the base InternetCommunication so that tour, station and message status changes,
 * acknowledgements and outgoing messages are also written as rows into the local database. Each
 * status override first lets the base class act, passing it no checklist storage, and then hands a
 * logging action to database.RunOnDatabaseThread, where checklist custom data and per-position
 * change rows are attached. Report, vehicle session and storage lookups go straight to the
 * database. Tour and message acknowledgements lock the instance, so the two cannot run at the same
 * time.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess
{
	internal class InternetCommunicationDatabaseLoggerProxy : InternetCommunication
	{
		private static readonly ILog log = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(InternetCommunicationDatabaseLoggerProxy));

		private readonly IDatabase database;

		public InternetCommunicationDatabaseLoggerProxy(IMobileServiceFactory mobileServiceFactory, IDataAccessContext context, IApplicationInfoProvider appInfoProvider, IAlarmProvider alarmProvider, IMobileServiceProvider serviceProvider, IDatabase database, IPushNotificationManager pushNotificationManager = null)
			: base(mobileServiceFactory, context, appInfoProvider, alarmProvider, serviceProvider, pushNotificationManager)
		{
			this.database = database;
		}

		public override void SetTourStatus(ITour tour, TourStatus newTourStatus, IChecklistStorage checkList)
		{
			log.DebugFormat("SetTourStatus  tourid = {0} status = {1}", tour.Id, newTourStatus);

			// Only a real status change reaches the base class and the log; setting a tour to its
			// current status does nothing beyond the debug line. The checklist is kept back from
			// the base call and used only for the logged row's custom data.
			if (tour.Status != newTourStatus)
			{
				var tourId = tour.Id;
				base.SetTourStatus(tour, newTourStatus, null);
				LogTourStatus(tourId, newTourStatus, false, checkList);
			}
		}

		public override void SetStationStatus(IStation station, StationStatus newStationStatus, string detailXml, string wab1, string wab2, IChecklistStorage storage)
		{
			log.DebugFormat("SetStationStatus tourid = {0} {1} status = {2} {3}", station.Tour.Id, station, newStationStatus, detailXml);

			// Unlike tours, station status is forwarded and logged on every call, even when the
			// status is unchanged.
			base.SetStationStatus(station, newStationStatus, detailXml, wab1, wab2, null);
			LogStationStatus(station, newStationStatus, detailXml, wab1, wab2, storage);
		}

		public override void SetStationStatus(IStation station, StationStatus newStatus)
		{
			// Shorthand that passes empty detail and WAB strings and no checklist.
			SetStationStatus(station, newStatus, string.Empty, string.Empty, string.Empty, null);
		}

		public override void SetErrorStatus(IStation station, string errorText)
		{
			// The error text travels as detailXml, so it ends up in the DetailXml of the logged
			// row.
			SetStationStatus(station, StationStatus.Error, errorText, string.Empty, string.Empty, null);
		}

		public override void AcknowledgeTour(int tourId)
		{
			// Locking the instance serialises this with AcknowledgeMessage. An id not among the
			// tours awaiting confirmation is ignored; otherwise the row is logged with the tour's
			// status as read after the base acknowledgement, and with the acknowledgement flag
			// set.
			lock (this)
			{
				var tour = AccessTourToConfirm().Where(t => t.Id == tourId).FirstOrDefault();
				if (tour != null)
				{
					log.DebugFormat("AcknowledgeTour tourid = {0} status = {1}", tourId, tour.Status);
					AcknowledgeTour(tour);
					LogTourStatus(tourId, tour.Status, true, null);
				}
			}
		}

		public override void AcknowledgeMessage(Guid id)
		{
			lock (this)
			{
				// Only messages that still need confirmation match, so a repeated or unknown id
				// does nothing; a match is logged as Read with the acknowledgement flag.
				var message = AccessMessageData().Where(m => m.Guid.Equals(id) && m.NeedsConfirmation).FirstOrDefault();
				if (message != null)
				{
					log.DebugFormat("AcknowledgeMessage id = {0}", id);
					AcknowledgeMessage(message);
					LogMessageStatus(message, MessageStatus.Read, true);
				}
			}
		}

		public override bool GetHtmlReport(IStation station, out string url, out IReportStorage reportStorage)
		{
			// Both outputs start null so that every return path leaves them assigned. The result
			// is true only when a report storage exists and yields a non-blank URL; reportStorage
			// can still be set when the method returns false.
			url = null;
			reportStorage = null;
			if (station == null)
				return false;
			reportStorage = database.GetReportStorage(station);
			if (reportStorage != null)
			{
				url = reportStorage.GetUrl();
			}

			return !string.IsNullOrWhiteSpace(url);
		}

		public override bool IsHtmlReportAvailable(IStation station, out string reportName)
		{
			return database.IsHtmlReportAvailable(station, out reportName);
		}

		public override IVehicleSession GetVehicleSession()
		{
			return database.VehicleSession;
		}

		public override IMessage CreateNewMessage(string message)
		{
			// The new message gets a fresh Guid and the local time, and is logged as a vehicle
			// message before it is returned.
			var result = database.CreateMessage(Guid.NewGuid(), message, DateTime.Now);
			LogNewMessage(result);
			log.DebugFormat("CreateNewMessage id = {0} text = {1}", result.Guid, message);

			return result;
		}

		public override IChecklistStorage GetChecklistStorage(string id, StorageType storageType, IChecklist checklist)
		{
			return database.GetChecklistStorage(id, storageType, checklist);
		}

		public override IStationStorage GetStationStorage(int tourId)
		{
			return database.GetStationStorage(tourId);
		}

		public override ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId)
		{
			return database.GetLoadingUnitsStorage(stationId);
		}

		public override void CreateNewMessageFromChecklist(Guid id, IChecklistStorage storage, ILocalStringProvider stringProvider)
		{
			log.DebugFormat("CreateNewMessageFromChecklist id = {0} {1} {2}", id, storage.Checklist.Number, storage.Checklist.Matchcode);
			// The first generated text reuses the caller's id and receives every file from the
			// storage, each marked New and Converted; later texts get new Guids and no files. For
			// example, three texts give three messages, with all attachments on the first. The
			// storage is cleared and saved afterwards even if no text was generated.
			var includeFile = true;
			foreach (var message in storage.GenerateTextMessages(stringProvider, 500))
			{
				var msg = database.CreateMessage(id, message, DateTime.Now);
				LogNewMessage(msg);

				if (includeFile)
				{
					foreach (IFileEx file in storage.GetFilesCollection())
					{
						log.DebugFormat("CreateNewMessageFromChecklist id = {0} file = {1}", id, file);
						msg.AttachedFiles.Add(file);
						file.Transmitted = TransmissionStatus.New;
						file.Type = FileType.Converted;
					}
					includeFile = false;
				}
				id = Guid.NewGuid();
			}
			storage.Clear();
			storage.Save();
		}

		private void LogTourStatus(int tourId, TourStatus status, bool acknowledgement, IChecklistStorage checklistStorage)
		{
			// The row's timestamp is taken when the action runs. Checklist custom data is attached
			// only when both Valid and Finished are true; null counts as not set.
			database.RunOnDatabaseThread(() =>
			{
				log.DebugFormat("LogTourStatus tourid = {0} {1} {2}", tourId, status, acknowledgement);

				var tourStatus = database.TourSet.Create();
				tourStatus.Status = status;
				tourStatus.TourId = tourId;
				tourStatus.Timestamp = DateTime.Now;
				tourStatus.Acknowledgment = acknowledgement;

				if (checklistStorage != null)
				{
					if (checklistStorage.Valid == true)
					{
						if (checklistStorage.Finished != null && checklistStorage.Finished == true)
						{
							tourStatus.CustomData = checklistStorage.GenerateCustomData();
						}
					}
				}

				database.TourSet.Add(tourStatus);
			});
		}

		private void LogStationStatus(IStation station, StationStatus status, string detailXml, string wab1, string wab2, IChecklistStorage checklistStorage)
		{
			// Stations without a tour are not logged, since the row needs the tour id.
			if (station.Tour == null)
				return;

			database.RunOnDatabaseThread(() =>
			{
				log.DebugFormat("LogStationStatus station = id:{0} ta:{1} type:{2} status: {3} detailXml {4} wab1 {5} wab2{6} checkList {7}",
								station.Id, station.TaNr, station.Type, status, detailXml, wab1, wab2, checklistStorage);

				var stationStatus = database.StationSet.Create();

				// Runs before the main row is filled, so any per-position change rows are added
				// ahead of this station's status row.
				CheckPosition(station, status == StationStatus.Complete);

				stationStatus.Timestamp = DateTime.Now;
				stationStatus.DetailXml = detailXml;
				int weight;
				// Weight is filled only when detailXml is a plain integer, for example "1250"
				// gives 1250; XML or empty text leaves it unset.
				if (int.TryParse(detailXml, out weight))
				{
					stationStatus.Weight = weight;
				}
				stationStatus.Wab1 = wab1;
				stationStatus.Wab2 = wab2;
				stationStatus.StationId = station.Id;
				stationStatus.Status = status;
				stationStatus.TourId = station.Tour.Id;
				if (checklistStorage != null)
				{
					if (checklistStorage.Valid == true)
					{
						if (checklistStorage.Finished != null && checklistStorage.Finished == true)
						{
							stationStatus.CustomData = checklistStorage.GenerateCustomData();
						}
					}
				}

				// The station's loading unit exchange is serialised from its loading units storage
				// into the same row.
				var loadingUnitsStorage = GetLoadingUnitsStorage(station.Id);
				stationStatus.LoadingUnitsExchange = loadingUnitsStorage.SerializeLoadingUnitExchange(station);

				database.StationSet.Add(stationStatus);
			});
		}

		private void CheckPosition(IStation station, bool clear)
		{
			// Loading stations use the loading checklist number and unloading stations the
			// unloading one, each only when it is above zero. Every other case leaves the number
			// at 0, and the method then does nothing.
			var stationConfiguration = AccessConfiguration()?.GetStationConfiguration(station.ConfigurationType);
			long checkListNumber = 0;
			if (stationConfiguration != null && stationConfiguration.LoadingItemsChecklistNumber > 0 && station.Type == StationType.Loading)
			{
				checkListNumber = stationConfiguration.LoadingItemsChecklistNumber;
			}
			else if (stationConfiguration != null && stationConfiguration.UnloadingItemsChecklistNumber > 0 && station.Type == StationType.Unloading)
			{
				checkListNumber = stationConfiguration.UnloadingItemsChecklistNumber;
			}

			if (checkListNumber > 0)
			{
				var checklist = AccessConfiguration()?.GetChecklistByNumber(checkListNumber);
				log.DebugFormat("CheckPosition {0} {1}", station, checklist);

				foreach (var position in station.Positions)
				{
					// Each position has its own history storage, keyed by station id, transport
					// order number and position number joined as a path. For example, 7, 1001 and
					// 2 give "7/1001/2" where the separator is a slash.
					var storage = GetChecklistStorage(System.IO.Path.Combine(position.StationId.ToString(), position.TransportOrderNumber.ToString(), position.PosNumber.ToString()), StorageType.ChecklistHistory, checklist);
					// When the station is completed, the position histories are cleared instead of
					// logged.
					if (clear)
					{
						storage.Clear();
					}
					else
					{
						// A changed, valid storage is marked finished and, if it yields custom
						// data, is written as an UpdateChangedValues row whose WAB fields carry
						// the position and transport order numbers.
						if (storage.Changed && storage.Valid == true)
						{
							log.DebugFormat("CheckPosition position values CHANGED PosNum: {0} TA: {1}", position.PosNumber, position.TransportOrderNumber);

							storage.Finished = true;
							var customData = storage.GenerateCustomData(true);
							if (!string.IsNullOrWhiteSpace(customData))
							{
								var stationStatus = database.StationSet.Create();
								stationStatus.Timestamp = DateTime.Now;
								stationStatus.StationId = station.Id;
								stationStatus.Status = StationStatus.UpdateChangedValues;
								stationStatus.TourId = station.Tour.Id;
								stationStatus.CustomData = customData;
								stationStatus.Wab1 = position.PosNumber.ToString();
								stationStatus.Wab2 = position.TransportOrderNumber.ToString();

								database.StationSet.Add(stationStatus);
							}
						}
						else
						{
							log.Debug($"CheckPosition position {position.PosNumber}/{position.TransportOrderNumber} values changed {storage.Changed} or valid {storage.Valid} or finished {storage.Finished}");
						}
					}
				}
			}
		}

		private void LogMessageStatus(IMessage message, MessageStatus status, bool acknowledgement)
		{
			database.RunOnDatabaseThread(() =>
			{
				// Records a status row keyed by the message Guid, with the current time.
				var messageStatus = database.MessageStatusSet.Create();
				messageStatus.Guid = message.Guid;
				messageStatus.Status = status;
				messageStatus.Timestamp = DateTime.Now;
				messageStatus.Acknowledgment = acknowledgement;

				database.MessageStatusSet.Add(messageStatus);
			});
		}

		private void LogNewMessage(IMessage message)
		{
			database.RunOnDatabaseThread(() =>
			{
				// Copies the message's text, timestamp, Guid and sender names into a new vehicle
				// message row.
				var vm = database.VehicleMessageSet.Create();
				vm.Text = message.Text;
				vm.Timestamp = message.Timestamp;
				vm.Guid = message.Guid;
				vm.SenderFirstName = message.SenderFirstName;
				vm.SenderLastName = message.SenderLastName;

				database.VehicleMessageSet.Add(vm);
			});
		}
	}
}
