using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Common.Android
{
    /// <summary>
    /// Writes the log to files in the log folder, a new file when the current one passes MaxFileSize; the files
    /// already closed are the ones handed out for sending.
    /// </summary>
    internal sealed class LogFileProvider : ILoggerFactory, ILogProvider
    {
        private static LogFileProvider running;
        private readonly object sync = new object();
        private readonly string logDir;
        private string currentFile;

        public LogFileProvider(string logDir)
        {
            this.logDir = logDir;
        }

        /// <summary>
        /// The log manager's threshold, which decides for every logger.
        /// </summary>
        public Level Threshold
        {
            get => LogManager.Threshold;
            set => LogManager.Threshold = value;
        }

        public int MaxFileSize { get; set; } = 10 * 1024 * 1024;

        public ILogger CreateLogger(Type type) => new FileLogger(this, type);

        /// <summary>
        /// Makes these files the log manager's output for every logger, also one made before them (a static logger
        /// outlives the container, and on the host the app's process): one sink, writing to the running app's files.
        /// </summary>
        public void Attach()
        {
            if (Interlocked.Exchange(ref running, this) == null)
            {
                LogManager.RegisterAdditionalLogger(new FileLogger(null, typeof(LogFileProvider)));
            }
        }

        public Task<IEnumerable<FileInfo>> GetLogListAsync()
        {
            lock (this.sync)
            {
                return Task.FromResult<IEnumerable<FileInfo>>(this.LogFiles().Where(f => f.FullName != this.currentFile).ToList());
            }
        }

        public IEnumerable<FileInfo> GetCrashLogList(DateTimeOffset fromDate, DateTimeOffset toDate) =>
            this.LogFiles().Where(f => f.LastWriteTime >= fromDate && f.LastWriteTime <= toDate).ToList();

        private IEnumerable<FileInfo> LogFiles() =>
            Directory.Exists(this.logDir) ? new DirectoryInfo(this.logDir).EnumerateFiles("*.log") : Enumerable.Empty<FileInfo>();

        private void Write(LoggingEventData e)
        {
            var line = $"{e.TimeStamp:yyyy-MM-dd HH:mm:ss.fff} {e.Level} {e.LoggerName} {e.Message}{(e.Exception == null ? string.Empty : " " + e.Exception)}{Environment.NewLine}";
            lock (this.sync)
            {
                try
                {
                    if (this.currentFile == null || !File.Exists(this.currentFile) || new FileInfo(this.currentFile).Length > this.MaxFileSize)
                    {
                        Directory.CreateDirectory(this.logDir);
                        this.currentFile = Path.Combine(this.logDir, $"intouch_{DateTime.Now:yyyyMMdd_HHmmss_fff}.log");
                    }

                    File.AppendAllText(this.currentFile, line);
                }
                catch (IOException)
                {
                    // A line that can't be written is lost; logging never stops the app.
                }
            }
        }

        private sealed class FileLogger : Contracts.Logger.Logger
        {
            private readonly LogFileProvider owner;

            public FileLogger(LogFileProvider owner, Type type)
                : base(type)
            {
                this.owner = owner;
            }

            public override bool IsEnabledFor(Level level) => LogManager.Threshold.CompareTo(level) <= 0;

            public override void Log(LoggingEventData logEventData) => (this.owner ?? running).Write(logEventData);
        }
    }
}
