using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.Processes;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess
{
    /// <summary>
    /// Listens for events emitted by the CrashManager and adds additional information to report.
    /// </summary>
    /// <seealso cref="Pelbevio.InTouch.DataAccess.Processes.DataRefreshTask" />
    /// <seealso cref="Pelbevio.Mobile.Contracts.ICrashManagerListener" />
    internal class CrashManagerListener : DataRefreshTask, ICrashManagerListener
    {
        /// <summary>
        /// The logger instance of this type
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CrashManagerListener));

        private readonly IDevice device;

        private readonly ILogProvider logProvider;

        /// <summary>Initializes a new instance of the <see cref="CrashManagerListener" /> class.</summary>
        /// <param name="device">The device.</param>
        /// <param name="repository">InTouch data repository instance.</param>
        /// <param name="logProvider">Log provider to retrieve logs.</param>
        /// <inheritdoc cref="Pelbevio.InTouch.DataAccess.Processes.DataRefreshTask.DataRefreshTask" />
        public CrashManagerListener(IDevice device, IDataRepository repository, ILogProvider logProvider)
            : base(repository)
        {
            this.device = device;
            this.logProvider = logProvider;
        }

        /// <summary>
        /// Gets the description of the report.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the crash log files.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="maxSize">Maximum size.</param>
        /// <returns></returns>
        public IEnumerable<(string Name, byte[] Data, string MimeType)> GetCrashLogFiles(DateTimeOffset from, DateTimeOffset to, int maxSize)
        {
            // Counts bytes already returned. Files come newest first, so the size budget goes to
            // the most recent logs.
            int sizeSum = 0;

            // A missing provider or a null list yields no files instead of throwing.
            var files = logProvider?.GetCrashLogList(from, to)?.OrderByDescending(f => f.LastWriteTime);
            foreach (var fileInfo in files ?? Enumerable.Empty<FileInfo>())
            {
                if (fileInfo == default)
                {
                    continue;
                }

                var name = fileInfo.Name;
                var filePath = fileInfo.FullName;
                var size = fileInfo.Length;
                var lastWrite = fileInfo.LastWriteTime;

                log.Debug($"{nameof(GetCrashLogFiles)} {nameof(name)} {name} {nameof(size)} {size} last write {lastWrite}");

                // Checked against the reported length before reading, so an oversized file is
                // never loaded. The first file that does not fit ends the loop; older, smaller
                // files are not tried. The total stays strictly below maxSize: with maxSize 100
                // and 60 bytes taken, a 40-byte file stops the loop.
                if ((sizeSum + size) >= maxSize)
                {
                    break;
                }

                byte[] content;

                try
                {
                    content = File.ReadAllBytes(filePath);

                    // Checked again against the bytes actually read, since the file may have
                    // changed after its length was taken.
                    if ((sizeSum + content.Length) >= maxSize)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    // A read failure ends the whole enumeration, not just this file.
                    break;
                }

                // Every file without the exact ".log" extension is labelled gzip; the comparison
                // is case-sensitive.
                string contentType = "application/gzip";

                if (Path.GetExtension(fileInfo.Name) == ".log")
                {
                    contentType = "text/plain";
                }

                yield return (name, content, contentType);

                // The iterator is lazy, so this runs only when the caller asks for the next file.
                sizeSum += content.Length;
            }
        }

        /// <summary>
        /// Data repository data refreshed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="ev">Event args.</param>
        protected override void DataRepositoryDataRefreshed(object sender, EventArgs ev)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(device.DeviceId))
            {
                sb.AppendLine(device.DeviceId);
            }

            // Description is rebuilt on every repository refresh. The session lines expect
            // Vehicle, Company and Driver to be set.
            IVehicleSession session_ = this.GetVehicleSession();
            if (session_ != default)
            {
                sb.AppendLine($"{session_.SessionId} {session_.Vehicle.Login} {session_.Vehicle.Company.CompanyId}");
                sb.AppendLine($"{session_.Vehicle.LicenseNumber} {session_.Vehicle.Company.Name} {session_.Driver.FirstName} {session_.Driver.LastName}");
            }

            Description = sb.ToString();
        }
    }
}
