/*
 * A timer fires every 15 minutes, first 15 minutes after StartAsync, and takes the log files
 * offered by the log provider. It gzips each .log file beside itself, deletes the original and
 * adds the archive to file storage. On each data refresh the handler pushes the configured maximum
 * log size and the vehicle's log level into the logger factory. Halt disposes the timer; failures
 * per file and per run are logged, not thrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class LogfileHandler : DataRefreshTask
    {
        private static readonly TimeSpan sendLogDueTime = new TimeSpan(0, 15, 0);
        private static readonly ILog log = LogManager.GetLogger(typeof(LogfileHandler));
        private readonly IFileStorage fileStorage;
        private readonly ILogProvider logProvider;
        private readonly ILoggerFactory loggerFactory;
        private Timer? sendLogTimer;

        public LogfileHandler(IDataRepository dataRepository, IFileStorage fileStorage, ILogProvider logProvider, ILoggerFactory loggerFactory) :
            base(dataRepository)
        {
            this.fileStorage = fileStorage;
            this.logProvider = logProvider;
            this.loggerFactory = loggerFactory;
        }

        public override async Task StartAsync()
        {
            log.Trace("++Start");
            // The async lambda becomes an async void timer callback, which is why SendLogAsync
            // catches every exception itself. System.Threading.Timer does not wait for a previous
            // callback, so a run lasting longer than 15 minutes can overlap the next.
            this.sendLogTimer = new Timer(async state => { await this.SendLogAsync(state); }, null, sendLogDueTime, sendLogDueTime);
            await base.StartAsync();
            log.Trace("--Start");
        }

        public override void Halt()
        {
            log.Trace("++Halt");
            base.Halt();
            // Disposed after base.Halt and set to null, so a later StartAsync creates a fresh
            // timer.
            this.sendLogTimer?.Dispose();
            this.sendLogTimer = null;
            log.Trace("--Halt");
        }

        protected override void DataRepositoryDataRefreshed(object? sender, EventArgs ev)
        {
            var configuration = this.Configuration;

            if (configuration != null)
            {
                // A non-positive MaxLogSize falls back to 10485760 bytes (10 × 1024 × 1024); a
                // null vehicle log level falls back to Warn.
                this.loggerFactory.MaxFileSize = configuration.MaxLogSize > 0 ? configuration.MaxLogSize : 10485760;
                this.loggerFactory.Threshold = this.DataRepository.VehicleSession.Vehicle.LogLevel ?? Level.Warn;
            }
        }

        private const string LogExtension = "log";
        private const string GzExtension = "gz";
        private const int TenMegaByteInByte = 10485760;

        /// <summary>
        /// The gzip stream is disposed before the target and source files close, so the archive is
        /// complete before the source is deleted.
        /// </summary>
        private static void CompressFile(string sourceFile, string targetFile, bool destructive = true)
        {
            using (var sourceStream = File.OpenRead(sourceFile))
            {
                using (var targetStream = File.Create(targetFile))
                {
                    using (var gzipStream = new CustomGZipStream(targetStream, CompressionMode.Compress, false))
                    {
                        sourceStream.CopyTo(gzipStream);
                    }
                }
            }

            // Deleting happens only after both streams are closed; if copying throws, the
            // exception leaves before this point and the source file remains.
            if (destructive)
            {
                DeleteFile(sourceFile);
            }
        }

        /// <summary>
        /// Deletion errors are logged and swallowed so callers continue.
        /// </summary>
        private static void DeleteFile(string fileName)
        {
            try
            {
                log.Debug("Delete old log file " + fileName);
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        private static void DeleteFile(FileInfo fileInfo)
        {
            try
            {
                log.Debug($"Delete old log file {fileInfo.FullName} {fileInfo.LastWriteTime}");
                fileInfo.Delete();
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        private async Task SendLogAsync(object state)
        {
            try
            {
                var logsToSend = await this.logProvider.GetLogListAsync();

                foreach (var logfile in logsToSend)
                {
                    // Each file has its own try, so one bad file does not stop the rest of the
                    // list.
                    try
                    {
                        // Only names ending in .log are compressed; for example, app.log becomes
                        // app.log.gz. Other entries in the list, such as existing .gz files, are
                        // left untouched.
                        if (logfile.Name.EndsWith("." + LogExtension))
                        {
                            var compressedLogFileName = logfile.FullName + "." + GzExtension;
                            CompressFile(logfile.FullName, compressedLogFileName);
                            var compressedLogFileInfo = new FileInfo(compressedLogFileName);
                            log.Debug($"Log file compressed {compressedLogFileInfo.Name} {compressedLogFileInfo.Length}");

                            var addedFile = await this.fileStorage.AddLogFileAsync(compressedLogFileInfo.FullName);

                            if (addedFile != null && addedFile.Transmitted == TransmissionStatus.NotTransmitted)
                            {
                                log.Debug("Log file added " + addedFile.FileName);

                                // When storage registers the file under a name different from the
                                // local archive and it is still untransmitted, the local .gz is
                                // deleted; otherwise it stays on disk.
                                if (addedFile.FileName != compressedLogFileInfo.FullName)
                                {
                                    DeleteFile(compressedLogFileInfo);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }
    }
}
