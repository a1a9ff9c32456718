/*
 * Central store of the app's persisted data: collections of driving periods, GPS points, vehicle
 * messages, station, tour and message statuses and configuration, plus a file dictionary keyed by
 * Guid. It also hands out checklist, per-tour station and per-station loading-unit storages. It
 * holds the current vehicle session, which UpdateSession and ClearSession change.
 * RunOnDatabaseThread takes an action meant for its database thread.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IDatabase
    {
        IPersistentCollection<IDrivingPeriodEx> DrivingPeriodSet { get; }

        IPersistentCollection<IGpsDataEx> GpsDataSet { get; }

        IPersistentCollection<IVehicleMessageEx> VehicleMessageSet { get; }

        IPersistentCollection<IStationStatusEx> StationSet { get; }

        IPersistentCollection<ITourStatusEx> TourSet { get; }

        IPersistentCollection<IMessageStatusEx> MessageStatusSet { get; }

        /// <summary>
        /// The element type comes first and the Guid key second, the reverse of the IDictionary
        /// argument order.
        /// </summary>
        IPersistentDictionary<IFileEx, Guid> FileSet { get; }

        IPersistentCollection<IConfiguration> ConfigurationSet { get; }

        IVehicleSession VehicleSession { get; }

        IReportStorage GetReportStorage(IStation station);

        /// <summary>
        /// Besides the availability result, returns the report's display name through the out
        /// parameter.
        /// </summary>
        bool IsHtmlReportAvailable(IStation station, out string reportDisplayName);

        void RunOnDatabaseThread(Action action);

        IChecklistStorage GetChecklistStorage(string id, StorageType type, IChecklist checklist);

        IStationStorage GetStationStorage(int tourId);

        ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId);

        void UpdateSession(IVehicleSession newSession);

        void ClearSession();

        IMessage CreateMessage(Guid newGuid, string message, DateTime utcNow);
    }
}
