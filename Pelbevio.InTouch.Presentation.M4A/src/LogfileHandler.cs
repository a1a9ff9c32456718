/*
 * Moves log files from an ILogProvider into IFileStorage as FileType.Log entries, but only while
 * IInternetCommunication reports being logged in. Each new file the provider announces is added at
 * once. A one-shot timer also runs a sweep every 15 minutes over the provider's log list to pick
 * up files not yet added. Empty files are deleted, and an original is deleted once storage returns
 * a different file name for it. Dispose stops the timer and unsubscribes from the provider.
 */
namespace Pelbevio.InTouch.Presentation.M4A
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Contracts.Logger;

    internal class LogfileHandler : IDisposable
    {
        /// <summary>
        /// Delay between sweeps; the timer is created with a zero period, so it fires once and each
        /// run re-arms it.
        /// </summary>
        private static readonly TimeSpan LogSenderPeriod = new TimeSpan(0, 15, 0);

        /// <summary>
        /// Logging
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly IInternetCommunication internetCommunication;

        private readonly IFileStorage fileStorage;

        private readonly ILogProvider logProvider;

        private Timer logSendTimer;

        /// <summary>
        /// Set under locker while a sweep runs, so a run that starts meanwhile returns at once.
        /// </summary>
        private bool inProgress;
        private readonly object locker = new object();

        public LogfileHandler(
            ILogProvider logProvider,
            IInternetCommunication internetCommunication,
            IFileStorage fileStorage)
        {
            this.logProvider = logProvider;
            this.internetCommunication = internetCommunication;
            this.fileStorage = fileStorage;

            if (this.logProvider != null)
            {
                this.logProvider.NewFileAvailable += this.LogProviderOnNewFileAvailable;
            }

            // The sweep needs both the login check and the provider, so without either one no
            // timer is created.
            if (this.internetCommunication != null && this.logProvider != null)
            {
                this.logSendTimer = new Timer(this.LogSender, null, LogSenderPeriod, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Only forwards Halt to the provider; the timer and the event subscription remain until
        /// Dispose.
        /// </summary>
        public void Halt()
        {
            log.Debug("Halt");
            this.logProvider?.Halt();
        }

        public void Dispose()
        {
            log.Debug("Dispose");
            if (this.logSendTimer != null)
            {
                this.logSendTimer.Dispose();
                // Nulling the field makes the re-arm in LogSender's finally block skip the
                // disposed timer.
                this.logSendTimer = null;
            }

            if (this.logProvider != null)
            {
                this.logProvider.NewFileAvailable -= this.LogProviderOnNewFileAvailable;
            }
        }

        /// <summary>
        /// Timer callback; as an async void method it catches every exception itself.
        /// </summary>
        private async void LogSender(object state)
        {
            bool proceeded = false;
            try
            {
                lock (this.locker)
                {
                    // Skipped while logged out or while another sweep runs. The finally block
                    // still re-arms the timer, and because proceeded stays false, the running
                    // sweep's flag is left alone.
                    if (!this.internetCommunication.LoggedIn || this.inProgress)
                    {
                        return;
                    }

                    this.inProgress = true;
                    proceeded = true;
                }

                // A null list ends the sweep, and the finally block still clears inProgress.
                var logs = this.logProvider.GetLogList(30);
                if (logs == null)
                {
                    return;
                }

                foreach (var file in logs)
                {
                    try
                    {
                        // Files storage already knows are skipped, so later sweeps do not add them
                        // again.
                        if (this.fileStorage.IsFileAdded(FileType.Log, file))
                        {
                            continue;
                        }

                        log.DebugFormat("LogSender old logs found {0}", file);

                        var fileInfo = new FileInfo(file);

                        if (fileInfo.Length > 0)
                        {
                            var addedFile = await this.fileStorage.AddNewFileAsync(-1, -1, -1, FileType.Log, false, fileInfo.FullName, null, null);
                            log.DebugFormat("LogSender logfile added {0}", addedFile.FileName);

                            // A different returned name means storage holds its own copy, so the
                            // original is removed; if the name is the same, the file itself is now
                            // stored and must stay.
                            if (addedFile.FileName != fileInfo.FullName)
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
                        // A failure on one file is logged, and the loop continues with the next.
                        log.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            finally
            {
                // Re-arms the next single shot 15 minutes out on every exit path, including the
                // early returns.
                this.logSendTimer?.Change(LogSenderPeriod, TimeSpan.Zero);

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
        /// Adds a newly finished log file right away, with the same empty-file and copy rules as
        /// the sweep. While logged out, the file is left for a later sweep.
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
                    var addedFile = await this.fileStorage.AddNewFileAsync(-1, -1, -1, FileType.Log, false, fileInfo.FullName, null, null);
                    log.DebugFormat("LogSender logfile added {0}", addedFile.FileName);

                    if (addedFile.FileName != fileInfo.FullName)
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
