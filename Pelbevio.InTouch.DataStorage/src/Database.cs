/*
 * Keeps the vehicle app's local data: the current vehicle session, several persisted status
 * collections, and per-checklist, per-tour and per-station file storages. StartAsync must run
 * first, because it resolves the device folders, builds every collection and then reloads the last
 * session from offline.json. After that, session updates go to the data access context and the
 * JSON context, and are written back to offline.json on a worker thread. Storages are cached by
 * their file path, so repeated requests for the same checklist, tour or station return one shared
 * object. Saving the session also prunes the checklist cache against the checklist definitions in
 * the vehicle configuration.
 */
namespace Pelbevio.InTouch.DataStorage
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using Newtonsoft.Json;
  using Pelbevio.InTouch.Contracts.DataAccess;
  using Pelbevio.InTouch.Contracts.ObjectModel;
  using Pelbevio.InTouch.Contracts.Presentation;
  using Pelbevio.InTouch.DataAccess;
  using Pelbevio.InTouch.DataStorage.Objects;
  using Pelbevio.InTouch.InTouchService.Contracts;
  using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
  using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
  using Pelbevio.InTouch.InTouchService.Contracts.Objects;
  using Pelbevio.InTouch.InTouchService.Contracts.Status;
  using Pelbevio.Mobile.Common;
  using Pelbevio.Mobile.Common.Logger;
  using Pelbevio.Mobile.Common.Utils;
  using Pelbevio.Mobile.Contracts;
  using Pelbevio.Mobile.Contracts.Logger;
  using File = System.IO.File;
  using StationStatusEx = Pelbevio.InTouch.DataStorage.Objects.StationStatusEx;
  using TourStatusEx = Pelbevio.InTouch.DataStorage.Objects.TourStatusEx;

  /// <summary>
  /// Class for access to a database.
  /// </summary>
  internal class Database : StartableTaskBase, IDatabase
  {
    /// <summary>
    /// Checklist files whose last write time is older than this are deleted when
    /// GetAvailableChecklistStorages enumerates them, not returned.
    /// </summary>
    private static readonly TimeSpan maxChecklistStoragePeriodInDays = TimeSpan.FromDays(90);

    private static readonly ILog log = LogManager.GetLogger(typeof(Database));
    /// <summary>
    /// Receives each new session in UpdateSessionAsync and null in ClearSession, and supplies the
    /// fallback session id for new collection items.
    /// </summary>
    private readonly IDataAccessContext context;
    private readonly IDeviceFolders deviceFolders;
    private readonly ILocalStringProvider localStringProvider;

    /// <summary>
    /// These caches are plain dictionaries; the checklist cache is locked on itself, because the save
    /// task changes it on a worker thread.
    /// </summary>
    private readonly IDictionary<string, ChecklistStorage> checklistStorageDict = new Dictionary<string, ChecklistStorage>(5);
    /// <summary>
    /// Caches tour storages by full file path; despite the name it holds only what GetTourStorage
    /// creates.
    /// </summary>
    private readonly IDictionary<string, ITourStorage> stationStorageDict = new Dictionary<string, ITourStorage>(5);
    /// <summary>
    /// Caches loading-unit storages by full file path, filled by GetLoadingUnitsStorage.
    /// </summary>
    private readonly IDictionary<string, ILoadingUnitsStorage> loadingUnitsStorageDict = new Dictionary<string, ILoadingUnitsStorage>(5);
    /// <summary>
    /// Holds the current vehicle session and session id, and builds messages; it gets a reference
    /// to this instance at construction.
    /// </summary>
    private readonly ContextJson contextJson;

    /// <summary>
    /// Full path of offline.json inside the private application folder, set in StartAsync; until
    /// then it is null.
    /// </summary>
    private volatile string offlinePath;
    /// <summary>
    /// Read inside its own item factory to compute the next id, so the field must be assigned
    /// before the collection creates any item.
    /// </summary>
    private volatile IPersistentCollection<IDrivingPeriodEx> drivingPeriodSet;
    private volatile IPersistentCollection<IGpsDataEx> gpsDataSet;
    /// <summary>
    /// Private application folder, or an empty string if the device reports none; passed to every
    /// collection and storage as its root.
    /// </summary>
    private volatile string personalPath;

    /// <summary>
    /// Initializes a new instance of the <see cref="Database"/> class.
    /// </summary>
    /// <param name="context">IDataAccessContext</param>
    /// <param name="applicationInfoProvider">IApplicationFileProvider</param>
    /// <param name="localStringProvider">ILocalStringProvider for Checklist answers</param>
    public Database(IDataAccessContext context, IDeviceFolders applicationInfoProvider, ILocalStringProvider localStringProvider)
    {
      this.context = context;
      this.deviceFolders = applicationInfoProvider;
      this.localStringProvider = localStringProvider;
      // Built last because it takes this instance, and the other fields are already set by then.
      this.contextJson = new ContextJson(this);
    }

    /// <summary>
    /// Starts before the tasks that read the collections or the stored session when they start.
    /// </summary>
    public override int Order => -1;

    /// <inheritdoc/>
    public IVehicleSession VehicleSession => this.contextJson.VehicleSession;

    /// <inheritdoc/>
    public IPersistentCollection<IDrivingPeriodEx> DrivingPeriodSet => this.drivingPeriodSet;

    /// <summary>
    /// Gets gps data.
    /// </summary>
    public IPersistentCollection<IGpsDataEx> GpsDataSet => this.gpsDataSet;

    /// <summary>
    /// Gets Vehicle Messages.
    /// </summary>
    public IPersistentCollection<IVehicleMessageEx> VehicleMessageSet { get; private set; }

    /// <summary>
    /// Gets JSON collection of GenericStatusBase.
    /// </summary>
    public IJsonCollection<GenericStatusBase, string> GenericStatuses { get; private set; }

    /// <summary>
    /// Gets set of <see cref="IStationStatusEx"/>.
    /// </summary>
    public IPersistentCollection<IStationStatusEx> StationSet { get; private set; }

    /// <summary>
    /// Gets set of <see cref="ITourStatusEx"/>.
    /// </summary>
    public IPersistentCollection<ITourStatusEx> TourSet { get; private set; }

    /// <summary>
    /// Gets set of <see cref="IMessageStatusEx"/>.
    /// </summary>
    public IPersistentCollection<IMessageStatusEx> MessageStatusSet { get; private set; }

    /// <summary>
    /// Gets a dictionary of <see cref="IFileEx"/> and their id <see cref="Guid"/> .
    /// </summary>
    public IPersistentDictionary<IFileEx, Guid> FileSet { get; private set; }

    /// <inheritdoc />
    public Task RunAsync(Action action)
    {
      // The continuation runs on the default scheduler and only logs a fault, so the returned task
      // completes normally even when the action throws; callers never see the exception.
      return Task.Run(action).ContinueWith(
        t =>
          {
            if (t.IsFaulted)
            {
              log.Error($"Run exception: {action}", t.Exception);
            }
          },
        TaskScheduler.Default);
    }

    /// <inheritdoc />
    public Task RunAsync(Func<Task> function)
    {
      // Task.Run with a Func<Task> unwraps the inner task, so a fault in the asynchronous part is
      // also logged here instead of being rethrown.
      return Task.Run(function).ContinueWith(
        t =>
        {
          if (t.IsFaulted)
          {
            log.Error($"Run exception: {function}", t.Exception);
          }
        },
        TaskScheduler.Default);
    }

    /// <inheritdoc />
    public void ClearSession()
    {
      try
      {
        // Clears both session holders before deleting the file. Any exception, for example a null
        // offlinePath before StartAsync, is logged and the remaining steps are skipped.
        this.context.Update(null);
        this.contextJson.ClearSession();
        File.Delete(this.offlinePath);
      }
      catch (Exception e)
      {
        log.Error("ClearOfflineData exception", e);
      }
    }

    /// <inheritdoc />
    public IMessage CreateMessage(Guid newGuid, string message, DateTime utcNow)
    {
      // No extra value is passed for the last argument of the JSON context's message factory.
      return this.contextJson.CreateMessage(newGuid, message, utcNow, null);
    }

    /// <inheritdoc />
    public IChecklistStorage GetChecklistStorage(object id, StorageType type, IChecklist checklist)
    {
      // With no checklist there is no file name to build, so the caller gets null.
      if (checklist == null)
      {
        return null;
      }

      var storeDir = FileStorageHelper.GetChecklistStoragePath(Path.Combine(type.ToString(), id.ToString()));
      // The file name joins match code and number, e.g. match code "AB" and number 12 give
      // "AB12.json" inside the type/id folder.
      storeDir = Path.Combine(storeDir, $"{checklist.Matchcode}{checklist.Number}.json");
      log.Debug($"GetChecklistStorage id {id} type {type} {checklist} path {storeDir}");

      ChecklistStorage storage;
      // The save task changes this cache on a worker thread, so both lookup and insert stay under
      // one lock; the first caller for a path creates the storage and later callers share it.
      lock (this.checklistStorageDict)
      {
        if (!this.checklistStorageDict.TryGetValue(storeDir, out storage))
        {
          storage = new ChecklistStorage(storeDir, this.personalPath, this.FileSet, checklist, this.localStringProvider)
            {
              Id = id,
              Type = type,
            };
          this.checklistStorageDict[storeDir] = storage;
        }
      }

      return storage;
    }

    /// <inheritdoc />
    public IChecklistStorage GetChecklistStorage(string path)
    {
      ChecklistStorage storage;
      lock (this.checklistStorageDict)
      {
        // Only a lookup; a path not in the cache yields a new storage without a checklist that is
        // not added to the cache.
        this.checklistStorageDict.TryGetValue(path, out storage);
      }

      if (storage == null)
      {
        storage = new ChecklistStorage(path, this.personalPath, this.FileSet, null, this.localStringProvider);
      }

      return storage;
    }

    /// <inheritdoc />
    public IEnumerable<IChecklistStorage> GetAvailableChecklistStorages(StorageType type, IChecklist checklist)
    {
      // Being an iterator, nothing here runs until the caller enumerates, and the directory scan
      // repeats on every enumeration.
      if (checklist == null)
      {
        yield break;
      }

      // Guid.Empty stands in for the instance part of the id, so the parent of that path is the
      // folder holding all instances of this type and checklist.
      var id = new DataAccess.Communication.CheckListId(checklist, Guid.Empty);
      var parent = Directory.GetParent(FileStorageHelper.GetChecklistStoragePath(Path.Combine(type.ToString(), id.ToString())));
      if (parent == null)
      {
        yield break;
      }

      // Searches every subfolder for compressed files of this checklist, so each checklist
      // instance kept in its own folder is found.
      var files = Directory.GetFiles(parent.FullName, $"*{checklist.Matchcode}{checklist.Number}.json.gz", SearchOption.AllDirectories);
      log.Debug($"GetChecklistStorage id {id} type {type} {checklist} paths {files}");

      var now = DateTime.Now;
      foreach (var file in files)
      {
        var info = new FileInfo(file);
        // Compares local now with local last write time; a file last written 91 days ago is
        // removed and skipped.
        if (now - info.LastWriteTime > maxChecklistStoragePeriodInDays)
        {
          // The delete is started and not awaited, so enumeration continues at once.
          info.DeleteSafelyAsync();
          continue;
        }

        var pathWithoutExtension = Path.GetDirectoryName(file);
        // Removing the extension drops only ".gz", leaving "AB12.json", so the cache key ends in
        // ".json" like the keys GetChecklistStorage builds.
        var jsonFileName = Path.GetFileNameWithoutExtension(file);
        var dir = Directory.GetParent(file)?.Name;
        // Only files whose containing folder name parses as a Guid are returned; that Guid becomes
        // the instance part of the storage id.
        if (!string.IsNullOrWhiteSpace(pathWithoutExtension) && !string.IsNullOrWhiteSpace(dir) && Guid.TryParse(dir, out var idGuid))
        {
          var storeDir = Path.Combine(pathWithoutExtension, jsonFileName);
          ChecklistStorage storage;
          lock (this.checklistStorageDict)
          {
            if (!this.checklistStorageDict.TryGetValue(storeDir, out storage))
            {
              storage = new ChecklistStorage(storeDir, this.personalPath, this.FileSet, checklist, this.localStringProvider)
                {
                  Id = new DataAccess.Communication.CheckListId(checklist, idGuid),
                  Type = type,
                };
              this.checklistStorageDict[storeDir] = storage;
            }
          }

          yield return storage;
        }
      }
    }

    /// <inheritdoc />
    public ITourStorage GetTourStorage(int tourId)
    {
      // Cached per tour in a file named "Tour_{id}.json", e.g. tour 7 gives "Tour_7.json"; this
      // cache is not locked.
      var storeDir = FileStorageHelper.GetTourStoragePath(tourId);
      storeDir = Path.Combine(storeDir, "Tour_" + tourId + ".json");
      if (!this.stationStorageDict.TryGetValue(storeDir, out var storage))
      {
        storage = new TourStorage(storeDir, this.personalPath, this.FileSet);
        this.stationStorageDict.Add(storeDir, storage);
      }

      return storage;
    }

    /// <inheritdoc />
    public ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId)
    {
      // Same scheme as tours, with "Station_{id}.json" under the loading-units path.
      var storeDir = FileStorageHelper.GetLoadingUnitsStoragePath(stationId);
      storeDir = Path.Combine(storeDir, "Station_" + stationId + ".json");
      if (!this.loadingUnitsStorageDict.TryGetValue(storeDir, out var storage))
      {
        storage = new LoadingUnitsStorage(storeDir, this.personalPath, this.FileSet);
        this.loadingUnitsStorageDict.Add(storeDir, storage);
      }

      return storage;
    }

    /// <inheritdoc />
    public Task UpdateSessionAsync(IVehicleSession newSession)
    {
      // The public overload always writes the new session to offline.json.
      return this.UpdateSessionAsync(newSession, true);
    }

    /// <inheritdoc />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override async Task StartAsync()
    {
      // Missing device folders become empty strings, so later Path.Combine calls get no null.
      FileStorageHelper.CacheDir = this.deviceFolders.CachedApplicationDir ?? string.Empty;
      this.personalPath = this.deviceFolders.PrivateApplicationDir ?? string.Empty;
      this.offlinePath = Path.Combine(this.personalPath, "offline.json");

      log.Debug($"Database personalPath " + this.personalPath + " CacheDir " + FileStorageHelper.CacheDir);

      this.FileSet = new LocalFileDictionary(this.deviceFolders);
      // Each factory stamps a new item with the session id, preferring the JSON context's id over
      // the data access context's, and with the vehicle's modification counter if a vehicle is
      // loaded.
      this.MessageStatusSet = new PersistentCollection<IMessageStatusEx, MessageStatusEx>(
        "MessageStatus.xml",
        this.personalPath,
        gps => new MessageStatusEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter,
          gps));

      this.drivingPeriodSet = new PersistentCollection<IDrivingPeriodEx, DrivingPeriodEx>(
        "DrivingPeriod.xml",
        this.personalPath,
        gps => new DrivingPeriodEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.drivingPeriodSet.Any() ? this.drivingPeriodSet.Max(m => m.Id) + 1 : 1,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter));
      this.gpsDataSet = new PersistentCollection<IGpsDataEx, GpsDataEx>(
        "GpsData.xml",
        this.personalPath,
        gps => new GpsDataEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.gpsDataSet.Any() ? this.gpsDataSet.Max(m => m.Id) + 1 : 1,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter));
      this.VehicleMessageSet = new PersistentCollection<IVehicleMessageEx, VehicleMessageEx>(
        "VehicleMessage.xml",
        this.personalPath,
        gps => new VehicleMessageEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter));
      this.TourSet = new PersistentCollection<ITourStatusEx, TourStatusEx>(
        "TourStatus.xml",
        this.personalPath,
        gps => new TourStatusEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter,
          gps));
      this.StationSet = new PersistentCollection<IStationStatusEx, StationStatusEx>(
        "StationStatus.xml",
        this.personalPath,
        gps => new StationStatusEx(
          this.contextJson.SessionId ?? this.context.SessionId,
          this.contextJson.VehicleSession?.Vehicle?.ModificationCounter,
          gps));
      // Generic statuses are keyed by their status id.
      this.GenericStatuses = new JsonCollection<GenericStatusBase, string>(
        "UniversalStatusBase",
        this.personalPath,
        s => s.StatusId);

      // Runs last, so the collections exist by the time the stored session is applied.
      await this.ReadOfflineDataAsync();
    }

    /// <inheritdoc />
    public override void Halt()
    {
      // Halting releases the collections through Dispose.
      this.Dispose();
    }

    /// <inheritdoc />
    public void Dispose()
    {
      // The null checks let Dispose run before StartAsync has built the collections.
      this.drivingPeriodSet?.Dispose();
      this.gpsDataSet?.Dispose();
      this.VehicleMessageSet?.Dispose();
      this.StationSet?.Dispose();
      this.TourSet?.Dispose();
      this.MessageStatusSet?.Dispose();
    }

    /// <inheritdoc />
    public Task SaveAsync()
    {
      // Writes the session currently held by the JSON context, with the same cache pruning as any
      // session update.
      return this.StoreOfflineDataAsync(this.VehicleSession);
    }

    private async Task ReadOfflineDataAsync()
    {
      try
      {
        // A missing file means no stored session, so startup goes on without one.
        if (File.Exists(this.offlinePath))
        {
          await this.ReadSessionAsync(this.offlinePath);
        }
      }
      catch (Exception e)
      {
        // A read failure is only logged, so a damaged offline file does not stop StartAsync.
        log.Error("ReadOfflineData primary exception", e);
      }
    }

    private async Task ReadSessionAsync(string path)
    {
      using (var reader = new StreamReader(path))
      using (var jsonReader = new JsonTextReader(reader))
      {
        var session = JsonSerializationHelper.DeserializeSession(jsonReader);
        if (session != null)
        {
          log.Debug($"DataSynchronization offline data read SessionId:{session.SessionId} DateLogin:{session.DateLogin} DateSessionEnd:{session.DateSessionEnd}");
          // Passes false so the session just read is not written straight back to the same file.
          await this.UpdateSessionAsync(session, false);
        }
      }
    }

    private async Task UpdateSessionAsync(IVehicleSession newSession, bool store = true)
    {
      // Both session holders are updated before the write, so later readers see the new session
      // even while the write is still running.
      this.context.Update(newSession);
      this.contextJson.UpdateData(newSession);
      if (store)
      {
        // The awaited task comes from RunAsync, so it finishes even when writing fails.
        await this.StoreOfflineDataAsync(newSession);
      }
    }

    private Task StoreOfflineDataAsync(IVehicleSession session)
    {
      return this.RunAsync(() =>
        {
          try
          {
            // A session without a vehicle or configuration throws here; the catch below logs it
            // and offline.json is left unchanged.
            var checklists = session.Vehicle.Configuration.ChecklistDefinitions;
            lock (this.checklistStorageDict)
            {
              if (checklists != null && checklists.Any())
              {
                // Iterates over a copy so entries can be removed from the dictionary during the
                // loop.
                foreach (var storage in this.checklistStorageDict.ToList())
                {
                  // Cached storages are matched to definitions by number alone.
                  var checklist = checklists.FirstOrDefault(c => c.Number == storage.Value.Checklist.Number);
                  if (checklist == null)
                  {
                    // Removing a key-value pair removes the entry only while the key still maps to
                    // that same storage.
                    this.checklistStorageDict.Remove(storage);
                  }
                  else
                  {
                    // A storage that is kept gets the definition from the new configuration.
                    storage.Value.Checklist = checklist;
                  }
                }
              }
              else
              {
                // If the configuration has no checklist definitions, every cached checklist
                // storage is dropped.
                this.checklistStorageDict.Clear();
              }
            }

            // CreateText overwrites the previous offline.json, so the file always holds only the
            // latest saved session.
            using (var sw = File.CreateText(this.offlinePath))
            {
              JsonSerializationHelper.WriteSession(sw, session);
            }
          }
          catch (Exception e)
          {
            log.Error("StoreOfflineData exception", e);
          }
        });
    }
  }
}
