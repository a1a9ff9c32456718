/*
 * Uploads log files by handing them to file storage. Each new log file the provider announces is
 * added right away. A single-shot timer, re-armed after every run, also sweeps the list returned
 * by GetLogList(30) every 15 minutes. Both paths act only while internet communication reports it
 * is logged in. Empty files are deleted. A source file is deleted once storage returns a file
 * under a different name. A flag guarded by a lock keeps two timer sweeps from running at once.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.IO;
    using System.Threading;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Contracts.Logger;

    public class LogfileHandler : ILogfileHandler
    {
        /// <summary>
        /// Used as the timer's due time. The timer's period is zero, so each firing is a single
        /// shot.
        /// </summary>
        private static readonly TimeSpan LogSenderPeriod = new TimeSpan(0, 15, 0);

        private static readonly ILog log = LogManager.GetLogger(typeof(LogfileHandler));

        private readonly IInternetCommunication internetCommunication;

        private readonly IFileStorage fileStorage;

        private readonly ILogProvider logProvider;

        /// <summary>
        /// Stays null when the communication service or the log provider is missing, which disables
        /// the periodic sweep.
        /// </summary>
        private Timer logSendTimer;

        private bool inProgress;

        private readonly object locker = new object();

        /// <summary>
        /// Each dependency comes from the service provider and may be null. The event subscription
        /// needs only the log provider, but the timer needs both it and the communication service.
        /// </summary>
        public LogfileHandler(IMobileServiceProvider serviceProvider)
        {
            this.logProvider = (ILogProvider)serviceProvider.GetService(typeof(ILogProvider));
            if (this.logProvider != null)
            {
                this.logProvider.NewFileAvailable += this.LogProviderOnNewFileAvailable;
            }

            this.internetCommunication = (IInternetCommunication)serviceProvider.GetService(typeof(IInternetCommunication));
            if (this.internetCommunication != null && this.logProvider != null)
            {
                this.logSendTimer = new Timer(this.LogSender, null, LogSenderPeriod, TimeSpan.Zero);
            }

            this.fileStorage = (IFileStorage)serviceProvider.GetService(typeof(IFileStorage));
        }

        public void Halt()
        {
            log.Debug("Halt");
            this.logProvider?.Halt();
        }

        public void Dispose()
        {
            log.Debug("Dispose");
            // Nulling the field stops LogSender's finally block from re-arming a timer that has
            // already been disposed.
            if (this.logSendTimer != null)
            {
                this.logSendTimer.Dispose();
                this.logSendTimer = null;
            }

            if (this.logProvider != null)
            {
                this.logProvider.NewFileAvailable -= this.LogProviderOnNewFileAvailable;
            }
        }

        /// <summary>
        /// A timer callback declared async void: no caller can observe its exceptions, so the catch
        /// blocks log them instead.
        /// </summary>
        private async void LogSender(object state)
        {
            bool proceeded = false;

            try
            {
                // The check and the set happen under one lock, so only one sweep runs at a time.
                // The lock is released before awaiting, and inProgress stays true until the
                // finally block.
                lock (this.locker)
                {
                    if (!this.internetCommunication.LoggedIn || this.inProgress)
                    {
                        return;
                    }

                    this.inProgress = true;
                    proceeded = true;
                }

                var logs = this.logProvider.GetLogList(30);

                if (logs != null)
                {
                    foreach (var item in logs)
                    {
                        try
                        {
                            // Files already registered as logs are skipped, so repeated sweeps do
                            // not add them again.
                            if (this.fileStorage.IsFileAdded(FileType.Log, item))
                            {
                                continue;
                            }

                            log.DebugFormat("LogSender old logs found {0}", item);

                            var fileInfo = new FileInfo(item);
                            if (fileInfo.Length > 0)
                            {
                                var file = await this.fileStorage.AddNewFileAsync(-1, -1, -1, FileType.Log, false, fileInfo.FullName);
                                log.DebugFormat("LogSender logfile added {0}", file.FileName);
                                // A different returned name means storage keeps its own copy, so
                                // the source is removed. With the same name, the file is left in
                                // place.
                                if (file.FileName != fileInfo.FullName)
                                {
                                    fileInfo.Delete();
                                }
                            }
                            else
                            {
                                log.DebugFormat("LogSender logfile empty file delete {0}", fileInfo.FullName);
                                fileInfo.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            finally
            {
                // Re-arms the next single shot even after failures or an early return; after
                // Dispose the field is null and nothing is re-armed.
                this.logSendTimer?.Change(LogSenderPeriod, TimeSpan.Zero);

                // Only the run that set inProgress clears it. A run that returned early must not
                // reset another run's flag.
                if (proceeded)
                {
                    lock (this.locker)
                    {
                        this.inProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the sweep, this handler neither checks IsFileAdded nor uses the inProgress flag.
        /// When not logged in, the file stays on disk for a later sweep to find if GetLogList
        /// returns it.
        /// </summary>
        private async void LogProviderOnNewFileAvailable(object sender, NewFileEventArgs newFileEventArgs)
        {
            try
            {
                if (!this.internetCommunication.LoggedIn)
                {
                    return;
                }

                var fileInfo = new FileInfo(newFileEventArgs.FileName);
                if (fileInfo.Length > 0)
                {
                    var file = await this.fileStorage.AddNewFileAsync(-1, -1, -1, FileType.Log, false, fileInfo.FullName);
                    log.DebugFormat("LogSender logfile added {0}", file.FileName);
                    if (file.FileName != fileInfo.FullName)
                    {
                        fileInfo.Delete();
                    }
                }
                else
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
