// Stand-in for the AppCenter SDK (not served here): crash and analytics reporting are services that
// are not rebuilt. Errors are kept in memory with the attachments the app hands over for them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Keeps reported errors in memory instead of sending them. Start only sets Configured and
    /// ignores the secret and the services, where the SDK starts them. TrackError builds an
    /// ErrorReport from the passed attachments plus those from GetErrorAttachments and stores it in
    /// Reports.
    /// </summary>
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        private static readonly List<ErrorReport> reports = new List<ErrorReport>();

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>Reports kept by this stand-in, newest last.</summary>
        public static IReadOnlyList<ErrorReport> Reports
        {
            get { lock (reports) { return reports.ToList(); } }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var report = new ErrorReport(exception);
            var all = new List<ErrorAttachmentLog>(attachments ?? new ErrorAttachmentLog[0]);
            all.AddRange(GetErrorAttachments?.Invoke(report) ?? Enumerable.Empty<ErrorAttachmentLog>());
            report.Attachments = all;
            lock (reports) { reports.Add(report); }
        }
    }

    public class ErrorReport
    {
        public ErrorReport(Exception exception)
        {
            Exception = exception;
            Id = Guid.NewGuid().ToString();
            AppStartTime = System.Diagnostics.Process.GetCurrentProcess().StartTime;
            AppErrorTime = DateTimeOffset.Now;
        }

        public DateTimeOffset AppStartTime { get; }

        public DateTimeOffset AppErrorTime { get; }

        public string Id { get; }

        public Exception Exception { get; }

        public IReadOnlyList<ErrorAttachmentLog> Attachments { get; internal set; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public string ContentType { get; private set; }

        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Data = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty), FileName = fileName, ContentType = "text/plain" };
        }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType)
        {
            return new ErrorAttachmentLog { Data = data, FileName = fileName, ContentType = contentType };
        }
    }
}
