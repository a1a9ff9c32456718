/*
 * Deletes stale per-station folders under the storage base path in the background. Clean is
 * throttled by nextCheck and the inProgress flag, both guarded by a lock. The first run may start
 * 20 minutes after construction, and each later run a day after the previous one ended. Clean
 * takes a snapshot of the station ids in the session's tours. CleanProcess then deletes each
 * folder whose name is a number or "camera", that is not one of those stations, and whose files
 * were all last written more than 30 days ago.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
    public class ReportStorageCleaner : IStorageCleaner
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ReportStorageCleaner));
        private readonly string basePath;

        private bool inProgress;
        private readonly object locker = new object();
        private DateTime nextCheck = DateTime.Now.AddMinutes(20);

        /// <summary>
        /// Station ids from the session that started the current run; written under the lock before
        /// the task starts and read by CleanProcess.
        /// </summary>
        private IEnumerable<long> stationIdList;

        public ReportStorageCleaner()
        {
            basePath = FileStorageHelper.GetStorageBasePath();
        }

        public void Clean(IVehicleSession session)
        {
            // A null session is ignored without touching the schedule.
            if (session == null)
                return;

            lock (locker)
            {
                if (DateTime.Now < nextCheck)
                    return;

                if (inProgress)
                    return;

                // ToList takes the snapshot here, so the background run works on a list rather
                // than on the session's tours.
                stationIdList = session.Vehicle.Tours.SelectMany(t => t.Stations).Select(s => s.CarloStationId).ToList();
                inProgress = true;
                Task.Factory.StartNew(CleanProcess);
            }
        }

        private void CleanProcess()
        {
            try
            {
                DateTime startTime = DateTime.Now;
                DateTime maxTime = startTime.AddDays(-30);
                log.DebugFormat("CleanProcess Start {0} stations = {1}", maxTime, stationIdList.Count());

                List<string> toClean = new List<string>();

                foreach (var dir in Directory.EnumerateDirectories(this.basePath, "*"))
                {
                    int id = 0;
                    string name = Path.GetFileName(dir);

                    // "camera" passes with id 0, so it is kept only when 0 is among the session's
                    // station ids or when it holds recent files.
                    if (name != "camera" && !int.TryParse(name, out id))
                    {
                        log.DebugFormat("CleanProcess invalid dir name {0}", dir);
                        continue;
                    }

                    if(stationIdList.Contains(id))
                    {
                        log.DebugFormat("CleanProcess station in session {0}", dir);
                        continue;
                    }

                    if(CheckLastWirte(dir, maxTime))
                        continue;

                    log.DebugFormat("CleanProcess dir to clean {0}", dir);
                    toClean.Add(dir);
                }

                // Folders are deleted only after the scan; a failed deletion is logged and the
                // remaining folders are still processed.
                foreach (var dir in toClean)
                {
                    try
                    {
                        log.DebugFormat("CleanProcess clean {0}", dir);
                        Directory.Delete(dir, true);
                    }
                    catch (Exception ex)
                    {
                        ReportStorageCleaner.log.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportStorageCleaner.log.Error(ex);
            }
            finally
            {
                // The flag is reset and the next check is set a day ahead even when the run
                // failed.
                lock (locker)
                {
                    inProgress = false;
                    nextCheck = DateTime.Now.AddDays(1);
                    log.DebugFormat("CleanProcess END  nextCheck {0}", nextCheck);
                }
            }
        }

        /// <summary>
        /// Returns true, meaning keep, when any file in the tree was written after the cutoff or
        /// when the tree cannot be read. A folder with no files returns false and is deleted.
        /// </summary>
        private bool CheckLastWirte(string dir, DateTime maxTime)
        {
            try
            {
                foreach (var fe in Directory.EnumerateFiles(dir, "*.*", SearchOption.AllDirectories))
                {
                    FileInfo fi = new FileInfo(fe);

                    if (fi.Attributes.HasFlag(FileAttributes.Directory))
                        continue;

                    if (fi.LastWriteTime > maxTime)
                    {
                        log.DebugFormat("CleanProcess file too new {1} {0}", fi.Name, dir);
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                ReportStorageCleaner.log.Error(ex);
                return true;
            }
        }
    }
}
