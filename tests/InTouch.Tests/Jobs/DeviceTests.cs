using System;
using System.Linq;
using System.Text;
using Android.OS;
using InTouch.Tests.Start;
using InTouchServer;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace InTouch.Tests.Jobs
{
    public class DeviceTests
    {
        // An exception that escapes to the app's main loop is logged, and (one in ten) reported to AppCenter with the
        // app's attachments: who was logged in, and the log file that holds the error.
        [Fact]
        public void ACrashReportCarriesTheSessionAndTheCrashLog()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            SynchronisationTests.LogInAndDownload();
            var crash = new InvalidOperationException("A crash on the main thread");

            RunningApp.WaitUntil(() =>
            {
                new Handler(Looper.MainLooper).Post(() => throw crash);
                return Crashes.Reports.Any(r => r.Exception == crash);
            }, "no crash report");

            var attachments = Crashes.Reports.Single(r => r.Exception == crash).Attachments;
            var description = Encoding.UTF8.GetString(attachments.Single(a => a.FileName == "Description").Data);
            Assert.Contains("T1 4711", description);
            Assert.Contains(attachments, a => a.FileName.EndsWith(".log") && a.ContentType == "text/plain" && Encoding.UTF8.GetString(a.Data).Contains("A crash on the main thread"));
        }
    }
}
