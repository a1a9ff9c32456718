using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using InTouchServer;
using Pelbevio.InTouch.Presentation.M4A;
using Xunit;

namespace M4A.Tests.App
{
    using static RunningM4AApp;
    using static SynchronisationTests;

    public class DeviceTests
    {
        // The device's shutdown is logged (the app's log files are what it uploads); with auto-start configured, the
        // boot starts the app's service, which goes on with its passes without a screen: dispatch's message written
        // while the device was off is notified.
        [Fact]
        public void After_the_shutdown_and_a_boot_the_service_comes_back_when_its_configuration_says_so()
        {
            using var server = StartServer(new { ApplicationAutostart = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Notification(MessageNotification, n => true, "the first pass did not come");

            var logged = Logged("ACTION_SHUTDOWN");
            AndroidHost.Invoke(() => Application.Context.SendBroadcast(new Intent(Intent.ActionShutdown)));
            Assert.True(logged.Wait(TimeSpan.FromSeconds(10)), "the shutdown was not logged");

            app.Reboot();
            DispatchWrites(server, "Good morning, the first stop is Leipzig.");

            Notification(MessageNotification, n => n.ContentText == "Good morning, the first stop is Leipzig.", "the service did not come back", 40);
            Assert.Contains(AndroidHost.Services, s => s is InTouchService);
            Assert.Empty(AndroidHost.Activities);
        }

        // The charger plugged in keeps the screen on (the battery broadcast, through the app's BatteryReceiver); unplugged,
        // the screen may go off again.
        [Fact]
        public void The_screen_stays_on_while_the_charger_is_plugged_in()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            var menu = LogOnTests.LogOn();
            Assert.False(KeepsScreenOn(menu));

            Battery(plugged: 1);
            WaitUntil(() => KeepsScreenOn(menu), "the screen is not kept on");
            Battery(plugged: 0);
            WaitUntil(() => !KeepsScreenOn(menu), "the screen is still kept on");
        }

        /// <summary>The device log from now on, read as adb logcat reads it, until a line holds the text.</summary>
        private static Task Logged(string text)
        {
            var logcat = Java.Lang.Runtime.GetRuntime().Exec(new[] { "logcat" });
            return Task.Run(() =>
            {
                using var reader = new StreamReader(logcat.InputStream);
                while (reader.ReadLine() is string line && !line.Contains(text))
                {
                }

                logcat.Destroy();
            });
        }

        private static bool KeepsScreenOn(Activity activity) => AndroidHost.Invoke(() => activity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.KeepScreenOn));

        private static void Battery(int plugged) => AndroidHost.Invoke(() => Application.Context.SendStickyBroadcast(
            new Intent(Intent.ActionBatteryChanged).PutExtra(BatteryManager.ExtraPlugged, plugged).PutExtra(BatteryManager.ExtraLevel, 80).PutExtra(BatteryManager.ExtraScale, 100)));
    }
}
