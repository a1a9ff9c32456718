/*
 * Keeps a vehicle session's data in local files. The constructor resolves its services, then loads
 * the last saved session JSON (the main file first, then the backup) into ContextJson and the data
 * access context's session id. Each persistent collection is built on first property access, bound
 * to an XML file under the private app directory and to a factory that stamps new items with the
 * current session id. Report, checklist, station and loading-unit storages are cached in
 * dictionaries, so repeated calls return the same instance. UpdateSession and StoreOfflineData
 * rewrite both JSON files, and ClearSession deletes them.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Contracts.DataAccess;
    using Contracts.ObjectModel;
    using Pelbevio.InTouch.DataAccess;
    using Pelbevio.InTouch.DataAccess.Communication;
    using Pelbevio.InTouch.DataStorage.Objects;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;    
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Common.Utils;
    using System.IO;
    using StationStatusEx = Pelbevio.InTouch.DataStorage.Objects.StationStatusEx;
    using TourStatusEx = Pelbevio.InTouch.DataStorage.Objects.TourStatusEx;

    public class Database : IDatabase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Database));
        /// <summary>
        /// Stays null when no ISynchronizationContextProvider is registered. It is passed unchanged
        /// to every collection and to the file dictionary.
        /// </summary>
        private readonly System.Threading.SynchronizationContext synchronizationContext;
        private readonly IDataAccessContext context;
        /// <summary>
        /// Receives the same JSON as offlinePath right after it. It is read only when the main file
        /// is absent or fails to deserialize.
        /// </summary>
        private readonly string backupOfflinePath;
        private readonly string offlinePath;
        private readonly ContextJson contextJson;
        /// <summary>
        /// Keyed by station.Id. An entry is overwritten whenever ReportStorage.CheckStorage rejects
        /// it for the current file and report name.
        /// </summary>
        private IDictionary<int, ReportStorage> reportStorageDict = new Dictionary<int, ReportStorage>(5);
        /// <summary>
        /// Keyed by the full JSON path. StoreOfflineData prunes it against the session's checklist
        /// definitions.
        /// </summary>
        private IDictionary<string, ChecklistStorage> checklistStorageDict = new Dictionary<string, ChecklistStorage>(5);
        /// <summary>
        /// Keyed by file path. Entries in this and the next dictionary are only ever added and
        /// never removed here.
        /// </summary>
        private IDictionary<string, IStationStorage> stationStorageDict = new Dictionary<string, IStationStorage>(5);
        private IDictionary<string, ILoadingUnitsStorage> loadingUnitsStorageDict = new Dictionary<string, ILoadingUnitsStorage>(5);
        /// <summary>
        /// These collection fields are null until the matching property is first read, which is why
        /// Dispose uses null-conditional calls.
        /// </summary>
        private IPersistentCollection<IDrivingPeriodEx> drivingPeriodSet;
        private IPersistentCollection<IGpsDataEx> gpsDataSet;
        private IPersistentCollection<IVehicleMessageEx> vehicleMessageSet;
        private IPersistentCollection<IStationStatusEx> stationSet;
        private IPersistentCollection<ITourStatusEx> tourSet;
        private IPersistentDictionary<IFileEx, Guid> fileSet;
        private IPersistentCollection<IMessageStatusEx> messageStatusSet;
        private IPersistentCollection<IConfiguration> configurationSet;
        private readonly string personalPath;

        public Database(IMobileServiceProvider serviceProvider)
        {
            // Must be assigned before ReadOfflineData runs, because ReadSession writes the session
            // id into this context.
            this.context = serviceProvider.GetService(typeof(IDataAccessContext)) as IDataAccessContext;
            ISynchronizationContextProvider synchronizationContextProvider = serviceProvider.GetService(typeof(ISynchronizationContextProvider)) as ISynchronizationContextProvider;
            if (synchronizationContextProvider != null)
            {
                this.synchronizationContext = synchronizationContextProvider.WorkerSynchronizationContext;
            }

            IApplicationInfoProvider applicationInfoProvider = serviceProvider.GetService(typeof(IApplicationInfoProvider)) as IApplicationInfoProvider;
            // FileStorageHelper.CacheDir is static, so every construction overwrites it for all
            // users. A missing provider leaves both directories empty, and Path.Combine then
            // yields bare relative names such as "offline.json".
            FileStorageHelper.CacheDir = applicationInfoProvider?.CachedApplicationDir ?? string.Empty;
            this.personalPath = applicationInfoProvider?.PrivateApplicationDir ?? string.Empty;
            log.DebugFormat("Database personalPath {0} CacheDir {1}", this.personalPath, FileStorageHelper.CacheDir);
            this.backupOfflinePath = Path.Combine(this.personalPath, "offline2.json");
            this.offlinePath = Path.Combine(this.personalPath, "offline.json");
            this.contextJson = new ContextJson();
            // Runs only after both paths and contextJson exist, because the read uses the paths
            // and the result is pushed into contextJson.
            IVehicleSession session = this.ReadOfflineData();
            if (session != null)
            {
                log.DebugFormat("DataSynchronization offline data read SessionId:{0} DateLogin:{1} DateSessionEnd:{2}", session.SessionId, session.DateLogin, session.DateSessionEnd);
                this.contextJson.UpdateData(session, this);
                this.context.SessionId = session.SessionId;
            }
        }

        public IVehicleSession VehicleSession
        {
            get
            {
                return this.contextJson.VehicleSession;
            }
        }

        public IPersistentCollection<IDrivingPeriodEx> DrivingPeriodSet
        {
            get
            {
                // The factory gives each new item the largest existing Id plus one, or 1 when the
                // set is empty. For example, existing ids 3 and 7 give 8. It also stamps the item
                // with the session id current at creation time.
                return this.drivingPeriodSet ?? (this.drivingPeriodSet = new PersistentCollection<IDrivingPeriodEx, DrivingPeriodEx>(
                   "DrivingPeriod.xml",
                   this.personalPath,
                   () => new DrivingPeriodEx(this.contextJson.SessionId, this.drivingPeriodSet.Any() ? this.drivingPeriodSet.Max(m => m.Id) + 1 : 1, null),
                   this.synchronizationContext));
            }
        }

        public IPersistentCollection<IGpsDataEx> GpsDataSet
        {
            get
            {
                return this.gpsDataSet ?? (this.gpsDataSet = new PersistentCollection<IGpsDataEx, GpsDataEx>(
                   "GpsData.xml",
                   this.personalPath,
                   () => new GpsDataEx(this.contextJson.SessionId, this.gpsDataSet.Any() ? this.gpsDataSet.Max(m => m.Id) + 1 : 1, null),
                   this.synchronizationContext));
            }
        }        

        public IPersistentCollection<IVehicleMessageEx> VehicleMessageSet
        {
            get
            {
                // Unlike driving periods and GPS data, no numeric id is assigned here; only the
                // session id is set.
                return this.vehicleMessageSet ?? (this.vehicleMessageSet = new PersistentCollection<IVehicleMessageEx, VehicleMessageEx>(
                  "VehicleMessage.xml",
                  this.personalPath,
                  () => new VehicleMessageEx(this.contextJson.SessionId, null),
                  this.synchronizationContext));
            }
        }

        public IPersistentCollection<IStationStatusEx> StationSet
        {
            get
            {
                return this.stationSet ?? (this.stationSet = new PersistentCollection<IStationStatusEx, StationStatusEx>(
                   "StationStatus.xml",
                   this.personalPath,
                   () => new StationStatusEx(this.contextJson.SessionId, null, null),
                   this.synchronizationContext));
            }
        }

        public IPersistentCollection<ITourStatusEx> TourSet
        {
            get
            {
                return this.tourSet ?? (this.tourSet = new PersistentCollection<ITourStatusEx, TourStatusEx>(
                  "TourStatus.xml",
                  this.personalPath,
                  () => new TourStatusEx(this.contextJson.SessionId, null, null),
                  this.synchronizationContext));
            }
        }

        public IPersistentCollection<IMessageStatusEx> MessageStatusSet
        {
            get
            {
                return this.messageStatusSet ?? (this.messageStatusSet = new PersistentCollection<IMessageStatusEx, MessageStatusEx>(
                          "MessageStatus.xml",
                          this.personalPath,
                          () => new MessageStatusEx(this.contextJson.SessionId, null, null),
                          this.synchronizationContext));
            }
        }

        public IPersistentDictionary<IFileEx, Guid> FileSet
        {
            get
            {
                // This one instance is handed to the checklist, station, loading-unit and generic
                // storages created below.
                return this.fileSet ?? (this.fileSet = new LocalFileDictionary(this.synchronizationContext, this.personalPath));
            }
        }

        public IPersistentCollection<IConfiguration> ConfigurationSet
        {
            get
            {
                return this.configurationSet ?? (this.configurationSet = new PersistentCollection<IConfiguration, ConfigurationAdapter>(
                     "Configuration.xml",
                     this.personalPath,
                     () => new ConfigurationAdapter(),
                     this.synchronizationContext));
            }
        }

        internal ContextJson ContextJson
        {
            get
            {
                return this.contextJson;
            }
        }

        /// <summary>
        /// Returns null when there is no station or tour, no report files, or no "ReportName"
        /// default value. Otherwise it reuses the storage cached for station.Id if CheckStorage
        /// accepts it for the resolved file and name, and creates and caches a new one if not.
        /// </summary>
        public IReportStorage GetReportStorage(IStation station)
        {
            string reportName;
            IFile file = this.GetReportFile(station, out reportName);
            if (file == null || reportName == null)
            {
                log.DebugFormat("GetReportStorage storage not found {0} {1}", file, reportName);
                return null;
            }

            ReportStorage storage;
            // A cache miss leaves storage null, so the check below always creates a new instance
            // on the first call for a station.
            if (!this.reportStorageDict.TryGetValue(station.Id, out storage))
            {
                log.DebugFormat("GetReportStorage {0} {1} {2}", file.FileName, reportName, station.CarloStationId);
            }

            if (storage == null || !ReportStorage.CheckStorage(station, file, reportName, storage))
            {
                storage = ReportStorage.CreateInstance(station, file, reportName, this.personalPath);
                this.reportStorageDict[station.Id] = storage;
            }

            return storage;
        }

        /// <summary>
        /// Reports true exactly when GetReportStorage yields a storage, so it may create and cache
        /// one as a side effect.
        /// </summary>
        public bool IsHtmlReportAvailable(IStation station, out string reportDisplayName)
        {
            IReportStorage reportStorage = this.GetReportStorage(station);
            reportDisplayName = reportStorage?.ReportDisplayName;
            return reportStorage != null;
        }

        /// <summary>
        /// Invokes the action directly on the calling thread. Any exception is logged and
        /// swallowed, so the caller cannot tell that the action failed.
        /// </summary>
        public void RunOnDatabaseThread(Action action)
        {
            try
            {                
                action();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RunOnDatabaseThread exception: {0} ", ExceptionUtils.FlattenException(ex));
                log.Error(ex);
                log.ErrorFormat("RunOnDatabaseThread {0}", action);
            }            
        }        

        /// <summary>
        /// First aligns the cached checklist storages with the session's checklist definitions,
        /// then writes the serialized session to the main file and then the backup. An exception
        /// anywhere, including a null Vehicle or Configuration, is logged and stops the remaining
        /// steps. A failure between the two writes leaves the backup holding the older session.
        /// </summary>
        public void StoreOfflineData(IVehicleSession session)
        {
            try
            {                
                var checklistDefinitions = session.Vehicle.Configuration.ChecklistDefinitions;
                if (checklistDefinitions != null && checklistDefinitions.Any())
                {
                    // Iterates a ToList snapshot, so entries can be removed from the dictionary
                    // inside the loop.
                    foreach (var storage in this.checklistStorageDict.ToList())
                    {
                        // Definitions are matched by Number. An unmatched storage is dropped, and
                        // a matched one gets the fresh definition object.
                        var match = checklistDefinitions.FirstOrDefault(c => c.Number == storage.Value.Checklist.Number);
                        if (match == null)
                        {
                            this.checklistStorageDict.Remove(storage);
                            continue;
                        }

                        storage.Value.Checklist = match;
                    }                    
                }
                else
                {
                    // No definitions at all means no cached checklist storage stays valid.
                    this.checklistStorageDict.Clear();
                }
                
                string offlineJson = JsonSerializationHelper.SerializeSession(session);
                
                File.WriteAllText(this.offlinePath, offlineJson);
                File.WriteAllText(this.backupOfflinePath, offlineJson);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("StoreOfflineData exception: {0} ", ExceptionUtils.FlattenException(ex));
                log.Error(ex);
            }
        }

        /// <summary>
        /// Tries the main file, then the backup, each in its own try block, so a corrupt main file
        /// still falls back. Returns null when neither file exists or both fail. On success
        /// ReadSession has already set the context's session id.
        /// </summary>
        public IVehicleSession ReadOfflineData()
        {
            try
            {
                if (File.Exists(this.offlinePath))
                {
                    return this.ReadSession(this.offlinePath);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReadOfflineData 1 exception: {0} ", ExceptionUtils.FlattenException(ex));
                log.Error(ex);
            }

            try
            {
                if (File.Exists(this.backupOfflinePath))
                {
                    return this.ReadSession(this.backupOfflinePath);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReadOfflineData 2 exception: {0} ", ExceptionUtils.FlattenException(ex));
                log.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Clears the session id and the in-memory session before deleting the files. An exception
        /// is logged and skips the steps after it. File.Delete does not throw when a file is
        /// already absent.
        /// </summary>
        public void ClearSession()
        {
            try
            {
                this.context.SessionId = string.Empty;
                this.contextJson.ClearSession();
                File.Delete(this.offlinePath);
                File.Delete(this.backupOfflinePath);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ClearOfflineData exception: {0} ", ExceptionUtils.FlattenException(ex));
                log.Error(ex);
            }
        }

        public IMessage CreateMessage(Guid newGuid, string message, DateTime utcNow)
        {
            return this.contextJson.CreateMessage(newGuid, message, utcNow);
        }

        /// <summary>
        /// The directory comes from the storage type name and id, and the file name from the
        /// checklist's Matchcode followed by its Number. Storages are cached per path, so a
        /// different checklist object with the same Matchcode and Number reuses the existing
        /// storage until StoreOfflineData refreshes it.
        /// </summary>
        public IChecklistStorage GetChecklistStorage(string id, StorageType type, IChecklist checklist)
        {            
            string path = FileStorageHelper.GetChecklistStoragePath(Path.Combine(type.ToString(), id));
            path = Path.Combine(path, checklist.Matchcode + checklist.Number + ".json");
            log.Debug(string.Format("GetChecklistStorage id {0} type {1} {2} path {3}", id, type, checklist, path));
            ChecklistStorage storage;
            if (!this.checklistStorageDict.TryGetValue(path, out storage))
            {
                storage = new ChecklistStorage(path, personalPath, this.FileSet, checklist);
                this.checklistStorageDict[path] = storage;
            }

            return storage;
        }

        /// <summary>
        /// For example, tourId 5 maps to "Tour_5.json" inside the directory returned for 5. The
        /// same path always returns the same cached instance.
        /// </summary>
        public IStationStorage GetStationStorage(int tourId)
        {
            string path = FileStorageHelper.GetStationStoragePath(tourId);
            path = Path.Combine(path, "Tour_" + tourId + ".json");
            IStationStorage storage;
            if (!this.stationStorageDict.TryGetValue(path, out storage))
            {
                storage = new StationStorage(path, this.personalPath, this.FileSet);
                this.stationStorageDict.Add(path, storage);
            }

            return storage;
        }

        /// <summary>
        /// Mirrors GetStationStorage with "Station_" file names keyed by stationId.
        /// </summary>
        public ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId)
        {
            string path = FileStorageHelper.GetLoadingUnitsStoragePath(stationId);
            path = Path.Combine(path, "Station_" + stationId + ".json");
            ILoadingUnitsStorage storage;
            if (!this.loadingUnitsStorageDict.TryGetValue(path, out storage))
            {
                storage = new LoadingUnitsStorage(path, this.personalPath, this.FileSet);
                this.loadingUnitsStorageDict.Add(path, storage);
            }

            return storage;
        }

        /// <summary>
        /// The order matters: the context gets the new session id first, then contextJson takes the
        /// session, and only then are the files rewritten and the checklist cache pruned.
        /// </summary>
        public void UpdateSession(IVehicleSession newSession)
        {
            this.context.SessionId = newSession.SessionId;
            this.contextJson.UpdateData(newSession, this);
            this.StoreOfflineData(newSession);
        }

        /// <summary>
        /// Disposes only the collections listed here that have been created.
        /// </summary>
        public void Dispose()
        {
            this.gpsDataSet?.Dispose();
            this.drivingPeriodSet?.Dispose();
            this.vehicleMessageSet?.Dispose();
            this.tourSet?.Dispose();
            this.messageStatusSet?.Dispose();
            this.configurationSet?.Dispose();
        }

        /// <summary>
        /// Builds a fresh storage on every call without caching, at subtype plus ".json" inside the
        /// object's storage directory.
        /// </summary>
        private IInTouchStorage GetStorage(string objectId, StorageType type, string subtype)
        {
            return new InTouchStorage(Path.Combine(FileStorageHelper.GetStoragePath(objectId, type), subtype + ".json"), this.personalPath, this.FileSet);
        }

        /// <summary>
        /// Read and deserialization errors are not caught here; they propagate to ReadOfflineData,
        /// which then tries the other file.
        /// </summary>
        private IVehicleSession ReadSession(string path)
        {
            var sess = JsonSerializationHelper.DeserializeSession(System.IO.File.ReadAllText(path));
            this.context.SessionId = sess.SessionId;
            return sess;
        }

        /// <summary>
        /// Returns null with a null reportName when the station or its tour is null or the vehicle
        /// has no report files. Returns null with a null reportName when no "ReportName" default
        /// value exists. When the named file is not found, the first report file is returned while
        /// reportName keeps the requested name.
        /// </summary>
        private IFile GetReportFile(IStation station, out string reportName)
        {
            if (station?.Tour == null)
            {
                reportName = null;
                return null;
            }

            var files = VehicleEx.ReportFile(station.Tour.Vehicle);
            reportName = null;
            if (files == null || !files.Any())
            {
                log.WarnFormat("GetReportFile lack of report files");
                return null;
            }

            var nameValue = station.DefaultReportValues?.FirstOrDefault(r => r.Key == "ReportName");
            IFile reportFile = null;
            if (nameValue != null)
            {
                // The value is copied into a local so the lambda below captures that local rather
                // than the out parameter.
                var name = reportName = nameValue.Value;
                reportFile = files.FirstOrDefault(f => f.FileName == name);
                if (reportFile == null)
                {
                    reportFile = files.First();
                    log.DebugFormat("GetReportFile lack of report file {0} used first {1}", name, reportFile.FileName);
                }
            }
            else
            {
                log.DebugFormat("GetReportFile lack of nameValue {0}", station.CarloStationId);
            }

            return reportFile;
        }
    }

}
