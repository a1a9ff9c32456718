/*
 * An internal startable store that groups persistent collections for driving periods, GPS data,
 * vehicle messages, and station, tour and message statuses, along with JSON statuses, files keyed
 * by Guid, the vehicle session, and factories for checklist, tour and loading-unit storages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	using InTouchService.Contracts;

    internal interface IDatabase : IStartableTask
    {
        IPersistentCollection<IDrivingPeriodEx> DrivingPeriodSet { get; }

        IPersistentCollection<IGpsDataEx> GpsDataSet { get; }

        IPersistentCollection<IVehicleMessageEx> VehicleMessageSet { get; }

        IJsonCollection<GenericStatusBase, string> GenericStatuses { get; }

        IPersistentCollection<IStationStatusEx> StationSet { get; }

        IPersistentCollection<ITourStatusEx> TourSet { get; }

        IPersistentCollection<IMessageStatusEx> MessageStatusSet { get; }

        IPersistentDictionary<IFileEx, Guid> FileSet { get; }

        IVehicleSession VehicleSession { get; }

        /// <summary>
        /// RunAsync takes either a synchronous action or an async function, so callers can run work
        /// through the database with or without awaiting inside it.
        /// </summary>
        Task RunAsync(Action action);

        Task RunAsync(Func<Task> function);

        IChecklistStorage GetChecklistStorage(object id, StorageType type, IChecklist checklist);

        /// <summary>
        /// A checklist storage can be found by id, type and checklist, or by its path string alone.
        /// </summary>
        IChecklistStorage GetChecklistStorage(string path);

        IEnumerable<IChecklistStorage> GetAvailableChecklistStorages(StorageType type, IChecklist checklist);

        ITourStorage GetTourStorage(int tourId);

        ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId);

        Task UpdateSessionAsync(IVehicleSession newSession);

        void ClearSession();

        IMessage CreateMessage(Guid newGuid, string message, DateTime utcNow);

        Task SaveAsync();
    }
}
