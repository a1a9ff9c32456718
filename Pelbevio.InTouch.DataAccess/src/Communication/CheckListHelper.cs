/*
 * Creates checklist storages for stations, positions, SSCCs, tours and free messages, names their
 * attachments, clears their files, evaluates criteria against their values and sends them. The
 * GetNewChecklistStorage overloads pick a checklist number from the vehicle configuration, wrap
 * the target object in a CheckListId and ask the database for a storage of the matching
 * StorageType. CreateAttachmentAsync later casts storage.Id back to CheckListId to build file
 * names from the same tour, station, position and SSCC parts. The send methods skip storages that
 * are not both valid and confirmed. XML checklists become an XmlChecklistStatus that is added to
 * the database's generic statuses before a synchronization is triggered, while plain checklists
 * become one or more text messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
	using System.ComponentModel;
	using Pelbevio.Mobile.Common;
	using Pelbevio.Mobile.Common.Logger;
	using Pelbevio.Mobile.Contracts;
	using Pelbevio.Mobile.Contracts.Logger;
	using Pelbevio.InTouch.Contracts.DataAccess;
	using Pelbevio.InTouch.Contracts.ObjectModel;
	using Pelbevio.InTouch.InTouchService.Contracts;
	using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
	using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
	using Pelbevio.InTouch.InTouchService.Contracts.Objects;
	using Pelbevio.InTouch.InTouchService.Contracts.Status;

	internal class CheckListHelper : ICheckListHelper
	{
		#region Required services
		private static readonly ILog log = LogManager.GetLogger(typeof(CheckListHelper));

		private readonly IDatabase database;

		private readonly IFileStorage fileStorage;

		private readonly IMessageDataRepository messageDataRepository;

		private readonly IStationStatusHelper stationStatusHelper;

		private readonly IDataRepositoryChangeTrigger changeTrigger;

		private readonly IGps gpsProvider;

		#endregion

		public CheckListHelper(IDatabase database, IFileStorage fileStorage, IMessageDataRepository messageDataRepository, IStationStatusHelper stationStatusHelper, IDataRepositoryChangeTrigger changeTrigger, IGps gpsProvider)
		{
			this.database = database;
			this.fileStorage = fileStorage;
			this.messageDataRepository = messageDataRepository;
			this.stationStatusHelper = stationStatusHelper;
			this.changeTrigger = changeTrigger;
			this.gpsProvider = gpsProvider;
		}

		/// <summary>
		/// Only Xml-format or XmlFile checklists are sent here; Form-format and plain checklists
		/// return without sending anything, unlike SendChecklistAsync. Passing all three numbers as
		/// 0 lets SendGeneralChecklistAsync look up the tour and transport order itself.
		/// </summary>
		public async Task SendBusinessObjectRelatedGeneralChecklistAsync(IChecklistStorage storage, long tourId = 0, long toId = 0, int positionNumber = 0, bool clear = true, bool sent = true)
		{
			// Invalid or unconfirmed storages return silently, so the caller cannot tell that
			// nothing was sent.
			if (!storage.Valid || !storage.Confirmed)
			{
				return;
			}

			log.Debug($"CreateNewMessageFromChecklist id = {storage.Id} {storage.Checklist.Number} {storage.Checklist.Matchcode}");

			if (storage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.Xml || storage.Checklist.XmlFile)
			{
				await this.SendGeneralChecklistAsync(storage, tourId, toId, positionNumber, clear, sent);
			}
		}

		public async Task SendChecklistAsync(IChecklistStorage storage, string defaultMessage = null, bool clear = true, bool sent = true)
		{
			if (!storage.Valid || !storage.Confirmed)
			{
				return;
			}

			log.Debug($"CreateNewMessageFromChecklist id = {storage.Id} {storage.Checklist.Number} {storage.Checklist.Matchcode}");

			// Form, Xml and XmlFile checklists go through the status path; every other format is
			// split into text messages.
			if (storage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.Form || storage.Checklist.IntouchChecklistFormat == IntouchChecklistFormatType.Xml || storage.Checklist.XmlFile)
			{
				await this.SendGeneralChecklistAsync(storage, clear: clear, sent: sent);
			}
			else
			{
				var first = true;
				foreach (var message in storage.GenerateTextMessages(500, defaultMessage))
				{
					// Only the first text message carries the storage's file collection; later
					// parts pass null, so the files are attached once. An empty message sequence
					// creates nothing.
					if (first)
					{
						await this.messageDataRepository.CreateNewChecklistMessageAsync(message, storage.FileName, storage.GetFilesCollection()?.ToList());
						first = false;
					}
					else
					{
						await this.messageDataRepository.CreateNewChecklistMessageAsync(message, storage.FileName, null);
					}
				}
			}
		}

		/// <summary>
		/// The file name joins the relevant id parts and the combined checklist and item matchcode
		/// with underscores, then appends the extension. For example, tour 12, station 7 and
		/// matchcodes "CL" and "PHOTO" give "12_7_CL_PHOTO" for a station-level Position storage.
		/// The storage type decides whether the file goes to station, tour or message attachments.
		/// </summary>
		public Task<IFileEx> CreateAttachmentAsync(IChecklistStorage storage, IChecklistItem checklistItem, string extension, long? documentCategoryId, IFileEx parent = null, bool overwrite = false)
		{
			var matchcode = storage.Checklist.Matchcode + "_" + checklistItem.Matchcode;
			var checkListId = storage.Id as CheckListId;
			if (checkListId != null)
			{
				switch (storage.Type)
				{
					case StorageType.Position:
						// Storages built from a station alone have no Position, so this falls back
						// to the shorter tour_station name below.
						if (checkListId.Position?.GetIdendifier() != null)
						{
							return this.fileStorage.CreateStationAttachmentAsync(string.Format("{0}_{1}_{2}_{3}", checkListId.Tour.CarloTourNr, checkListId.Station.CarloStationId, checkListId.Position?.GetIdendifier(), matchcode).AppendExtension(extension), FileType.File, checkListId.Station, documentCategoryId, parent, overwrite);
						}

						return this.fileStorage.CreateStationAttachmentAsync(string.Format("{0}_{1}_{2}", checkListId.Tour.CarloTourNr, checkListId.Station.CarloStationId, matchcode).AppendExtension(extension), FileType.File, checkListId.Station, documentCategoryId, parent, overwrite);
					case StorageType.Tour:
						return this.fileStorage.CreateTourAttachmentAsync(string.Format("{0}_{1}", checkListId.Tour.CarloTourNr, matchcode).AppendExtension(extension), FileType.File, checkListId.Tour, documentCategoryId, parent, overwrite);
					case StorageType.Message:
						return this.fileStorage.CreateMessageAttachmentAsync(string.Format("{0}_{1}", checkListId.MessageGuid, matchcode).AppendExtension(extension), FileType.File, checkListId.MessageGuid, documentCategoryId, parent, overwrite);
					case StorageType.Item:
						// Item and Sscc storages dereference Position without a null check and
						// attach the file to the position's own station.
						return this.fileStorage.CreateStationAttachmentAsync(string.Format("{0}_{1}_{2}_{3}", checkListId.Tour.CarloTourNr, checkListId.Station.CarloStationId, checkListId.Position.GetIdendifier(), matchcode).AppendExtension(extension), FileType.File, checkListId.Position.Station, documentCategoryId, parent, overwrite);
					case StorageType.Sscc:
						return this.fileStorage.CreateStationAttachmentAsync(string.Format("{0}_{1}_{2}_{3}_{4}", checkListId.Tour.CarloTourNr, checkListId.Station.CarloStationId, checkListId.Position.GetIdendifier(), checkListId.Sscc.Code, matchcode).AppendExtension(extension), FileType.File, checkListId.Position.Station, documentCategoryId, parent, overwrite);
				}
			}

			// Reached when storage.Id is not a CheckListId or the storage type has no case above.
			throw new NotImplementedException();
		}

		/// <summary>
		/// A null storage is a no-op. Each photo or signature file is marked for removal first, and
		/// a failure on one file is only logged, so the remaining files and the final
		/// ClearStorageAsync still run.
		/// </summary>
		public async Task ClearChecklistStorageAsync(IChecklistStorage checkListId)
		{
			if (checkListId == null)
			{
				return;
			}

			// The files are read lazily from the storage during this loop, so this step runs
			// before ClearStorageAsync empties it.
			foreach (var file in GetAllChecklistStorageFiles(checkListId))
			{
				try
				{
					if (file != null)
					{
						await this.fileStorage.MarkAsRemoveFileAsync(file, true);
					}
				}
				catch (Exception ex)
				{
					log.Error("Checklist file could not be deleted", ex);
				}
			}

			await checkListId.ClearStorageAsync();
		}

		/// <summary>
		/// Only unloading and loading stations get a checklist; other station types, or a number
		/// with no configured checklist, return null.
		/// </summary>
		public IChecklistStorage GetNewChecklistStorage(IStation station)
		{
			var vehicleConfiguration = station.Tour.Vehicle.Configuration;
			var stationConfiguration = vehicleConfiguration.GetStationConfiguration(station.ConfigurationType);
			long checklistNumber;
			switch (station.Type)
			{
				case StationType.Unloading:
					checklistNumber = stationConfiguration.UnloadingChecklistNumber;
					break;

				case StationType.Loading:
					checklistNumber = stationConfiguration.LoadingChecklistNumber;
					break;

				default:
					return null;
			}

			var checklist = vehicleConfiguration.GetChecklistByNumber(checklistNumber);
			if (checklist == null)
			{
				return null;
			}

			return this.database.GetChecklistStorage(new CheckListId(station), StorageType.Position, checklist);
		}

		public IChecklistStorage GetNewChecklistStorage(IStation station, IChecklist checklist)
		{
			return this.database.GetChecklistStorage(new CheckListId(station), StorageType.Position, checklist);
		}

		public IChecklistStorage GetNewChecklistStorage(ISscc sscc, int ssccStatusNumber)
		{
			IChecklist checklist = null;
			// A null sscc leaves both the configuration and the number empty, and a number of 0 or
			// less skips the lookup, so either case returns null.
			var vehicleConfiguration = sscc?.Position.Station.Tour.Vehicle.Configuration;
			var checklistNumber = sscc?.GetChecklistNumber(ssccStatusNumber) ?? 0;
			if (checklistNumber > 0)
			{
				checklist = vehicleConfiguration?.GetChecklistByNumber(checklistNumber);
			}

			if (checklist != null)
			{
				return this.database.GetChecklistStorage(new CheckListId(sscc), StorageType.Sscc, checklist);
			}

			return null;
		}

		public IChecklistStorage GetNewChecklistStorage(ITour tour, bool tourEnd)
		{
			var vehicleConfiguration = tour.Vehicle.Configuration;
			// tourEnd chooses between the tour-end and tour-start checklist numbers.
			var checklist = vehicleConfiguration.GetChecklistByNumber(tourEnd ? vehicleConfiguration.TourEndChecklistNumber : vehicleConfiguration.TourStartChecklistNumber);
			if (checklist == null)
			{
				return null;
			}

			return this.database.GetChecklistStorage(new CheckListId(checklist, tour), StorageType.Tour, checklist);
		}

		/// <summary>
		/// Uses the items checklist numbers of the position's station. Unlike the station overload,
		/// an unsupported station type throws instead of returning null.
		/// </summary>
		public IChecklistStorage GetNewChecklistStorage(IPosition position)
		{
			var station = position.Station;
			var vehicleConfiguration = station.Tour.Vehicle.Configuration;
			var stationConfiguration = vehicleConfiguration.GetStationConfiguration(station.ConfigurationType);
			long checklistNumber;
			switch (station.Type)
			{
				case StationType.Unloading:
					checklistNumber = stationConfiguration.UnloadingItemsChecklistNumber;
					break;

				case StationType.Loading:
					checklistNumber = stationConfiguration.LoadingItemsChecklistNumber;
					break;

				default:
					throw new Exception("Station type not supported");
			}

			var checklist = vehicleConfiguration.GetChecklistByNumber(checklistNumber);
			if (checklist == null)
			{
				return null;
			}

			return this.database.GetChecklistStorage(new CheckListId(position), StorageType.Position, checklist);
		}

		public IChecklistStorage GetNewChecklistStorage(IChecklist checklist)
		{
			// Each call keys the storage with a fresh random Guid, so message storages never share
			// an id.
			return this.database.GetChecklistStorage(new CheckListId(checklist, Guid.NewGuid()), StorageType.Message, checklist);
		}

		public IEnumerable<IChecklistStorage> GetAvailableChecklistStorages(IChecklist checklist)
		{
			return this.database.GetAvailableChecklistStorages(StorageType.Message, checklist);
		}

		/// <summary>
		/// Builds one read-only property per checklist item, named by the item's matchcode and
		/// holding its current value, then parses the criteria with DevExpress and evaluates it.
		/// The result is true only when the evaluator returns boolean true; a parse or evaluation
		/// error gives false. For example, "[TEMP] &gt; 5" with item TEMP holding 7 returns true.
		/// </summary>
		public bool Evaluate(IChecklistStorage checkListStorage, IEnumerable<ICheckListData> checkListData, string criteria)
		{
			if (checkListStorage == null)
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(criteria))
			{
				// A blank criteria string counts as satisfied, so no evaluator is built.
				return true; // => for performance reasons, this is done in case that the statement results to true anyway;
			}

			var dataCheckList = checkListData?.ToList();
			var descriptors = new List<PropertyDescriptor>();
			foreach (var checklistItem in checkListStorage.Checklist.Items)
			{
				// The incoming data entry with the same checklist number, then its item with the
				// same item number, is handed to GetValueOrDefault, or null when no entry matches.
				var value = checkListStorage.GetValueOrDefault(checklistItem, dataCheckList?.FirstOrDefault(d => d.Number == checkListStorage.Checklist.Number)?.CheckListDataItems?.FirstOrDefault(df => df.Number == checklistItem.Number)).Value;
				descriptors.Add(new StoragePropertyDescriptor(checklistItem.Matchcode, value, null));
			}

			try
			{
				var prop = new PropertyDescriptorCollection(descriptors.ToArray());
				var evaluator = new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(prop, DevExpress.Data.Filtering.CriteriaOperator.Parse(criteria));
				var value = evaluator.Evaluate(checkListStorage);
				if (value is bool result && result)
				{
					return true;
				}

				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Lazily yields the photo files of each photo item and the single file of each signature
		/// item, looked up by the item key. A null item ends the enumeration, so items after it are
		/// never visited.
		/// </summary>
		private static IEnumerable<IFileEx> GetAllChecklistStorageFiles(IChecklistStorage checkListStorage)
		{
			if (checkListStorage == null)
			{
				yield break;
			}

			foreach (var item in checkListStorage.Checklist.Items)
			{
				if (item == null)
				{
					yield break;
				}

				if (item.FieldType == ChecklistFieldType.Photo)
				{
					foreach (var i in checkListStorage.GetFilesCollection(checkListStorage.GetItemKey(item)))
					{
						if (i != null)
						{
							yield return i;
						}
					}
				}
				else if (item.FieldType == ChecklistFieldType.Signature)
				{
					var i = checkListStorage.GetFile(checkListStorage.GetItemKey(item));
					if (i != null)
					{
						yield return i;
					}
				}
			}
		}

		private async Task SendGeneralChecklistAsync(IChecklistStorage storage, long tourId = 0, long toId = 0, int positionNumber = 0, bool clear = true, bool sent = true)
		{
			var vehicleSession = this.database.VehicleSession;
			string vehicleId = this.database.VehicleSession.Vehicle.Login;
			string driverId = this.database.VehicleSession.Driver.Login;
			// When all three numbers are 0, the tour comes from the first active tour. The order
			// comes from the uncompleted station with a positive TaNr and the lowest Cycle. With
			// no active tour, both stay 0.
			if (tourId == 0 && toId == 0 && positionNumber == 0)
			{
				var activeTour = vehicleSession.Vehicle.Tours.FirstOrDefault(t => t.Status == TourStatus.Active);
				var lastStation = activeTour?.Stations.OrderBy(s => s.Cycle).FirstOrDefault(s => s.TaNr > 0 && !this.stationStatusHelper.IsCompleted(s));

				tourId = activeTour?.CarloTourNr ?? 0;
				toId = lastStation?.TaNr ?? 0;
			}

			var position = this.gpsProvider.Position.ToTuple();
			var status = new XmlChecklistStatus(vehicleSession.SessionId, position)
			{
				TransferStatus = StatusState.Sent,
				TourNumber = tourId,
				TransportOrderNumber = toId,
				PositionNumber = positionNumber,
				VehicleId = vehicleId,
				DriverId = driverId,
				ChecklistStoragePath = storage.FileName,
			};

			// The status id is used as the link Guid; if it does not parse, a new Guid is used
			// instead, and the files then carry a Guid that differs from the status id.
			if (!Guid.TryParse(status.StatusId, out var guid))
			{
				guid = Guid.NewGuid();
			}

			// Every storage file is tagged before the data is generated, so the files are tagged
			// even when no result is produced below.
			foreach (var i in storage.GetFilesCollection() ?? new List<IFileEx>())
			{
				i.MessageGuid = guid;
			}

			var result = await storage.GenerateCustomDataAsync(FileType.XmlData, clear, sent);
			// The status is stored and synchronization triggered only when generation produced
			// data; otherwise nothing is queued.
			if (result != null)
			{
				status.Result = result;
				await this.database.GenericStatuses.AddAsync(status);
				this.changeTrigger.TriggerSynchronization();
			}
		}

		/// <summary>
		/// Property descriptor that always returns the value captured at construction, whatever
		/// component it is given, so the expression evaluator resolves each matchcode to its stored
		/// item value. It is read-only, and its reset and set methods throw.
		/// </summary>
		private class StoragePropertyDescriptor : PropertyDescriptor
		{
			private readonly object internalValue;

			public StoragePropertyDescriptor(MemberDescriptor descr, object value)
				: base(descr)
			{
				this.internalValue = value;
			}

			public StoragePropertyDescriptor(MemberDescriptor descr, object value, Attribute[] attrs)
				: base(descr, attrs)
			{
				this.internalValue = value;
			}

			public StoragePropertyDescriptor(string name, object value, Attribute[] attrs)
				: base(name, attrs)
			{
				this.internalValue = value;
			}

			public override Type ComponentType => typeof(object);

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(object);

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override object GetValue(object component)
			{
				return this.internalValue;
			}

			public override void ResetValue(object component)
			{
				throw new NotImplementedException();
			}

			public override void SetValue(object component, object value)
			{
				throw new NotImplementedException();
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
		}
	}
}
