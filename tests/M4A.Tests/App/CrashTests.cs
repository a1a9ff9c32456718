using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using HockeyApp.Android;
using InTouchServer;
using Xunit;

namespace M4A.Tests.App
{
    using static SynchronisationTests;

    public class CrashTests
    {
        // An exception that escapes to the app's main loop ends the app; the crash handler keeps its report (the stack
        // trace and the device's id) beside the log archives, for the driver to send, and HockeyApp's crash manager
        // reports it with who was logged in.
        [Fact]
        public void An_unhandled_exception_is_kept_and_reported()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Notification(MessageNotification, n => true, "the first pass did not come");
            var crash = new InvalidOperationException("A crash on the main thread");

            AndroidHost.Invoke(() => new Handler(Looper.MainLooper).Post(() => throw crash));

            var end = DateTime.UtcNow.AddSeconds(30);
            while (AndroidHost.Crash == null && DateTime.UtcNow < end)
                Thread.Sleep(50);
            Assert.Same(crash, AndroidHost.Crash);
            var deviceId = File.ReadAllText(Path.Combine(AndroidHost.DataDirectory, "files", "deviceid.txt"));
            var report = File.ReadAllText(Directory.GetFiles(Path.Combine(AndroidHost.DataDirectory, "external-cache", "archive"), "CrashReport_*.txt").Single());
            Assert.Contains("A crash on the main thread", report);
            Assert.Contains("UserId=" + deviceId, report);
            var reported = CrashManager.Reports.Single(r => r.Exception == crash);
            Assert.Equal(deviceId, reported.UserID);
            Assert.EndsWith(" T1 4711", reported.Contact);
        }
    }
}
