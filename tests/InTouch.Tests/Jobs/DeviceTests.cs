using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using InTouch.Tests.Start;
using InTouchServer;
using Microsoft.AppCenter.Crashes;
using Pelbevio.InTouch.XForms.Views;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class DeviceTests
    {
        // With auto-start configured, the device's restart brings the app up: the boot broadcast asks the driver (by a
        // full-screen notification, as Android 13 wants) to open it, and it opens on the tours of the session kept.
        [Fact]
        public void AfterABootTheAppComesBackWhenAutoStartIsConfigured()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0", Seed.With(seed => Seed.Configuration(seed)["ApplicationAutostart"] = true));
            using var app = new RunningApp(server.Url);
            SynchronisationTests.LogInAndDownload();

            app.Reboot();

            RunningApp.WaitUntil(() => AndroidHost.Notifications.TryGetValue(42, out var start) && start.FullScreenIntent != null, "no start after the boot");
            Assert.Empty(AndroidHost.Activities);
            AndroidHost.Invoke(() => AndroidHost.Notifications[42].ContentIntent.Send());
            WaitFor<ToursListPage>(page => Descendants(page).OfType<CollectionView>().Single().ItemsSource?.Cast<object>().Any() == true);
        }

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

            var attachments = Crashes.Reports.First(r => r.Exception == crash).Attachments; // more than one of the crashes posted may be reported
            var description = Encoding.UTF8.GetString(attachments.Single(a => a.FileName == "Description").Data);
            Assert.Contains("T1 4711", description);
            Assert.Contains(attachments, a => a.FileName.EndsWith(".log") && a.ContentType == "text/plain" && Encoding.UTF8.GetString(a.Data).Contains("A crash on the main thread"));
        }
    }
}
