using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using InTouchStart;
using Pelbevio.Mobile.Common;

namespace InTouch.Tests.Start
{
    /// <summary>The app started as the start command starts it, with a data folder of its own; disposing ends its process.</summary>
    internal sealed class RunningApp : IDisposable
    {
        private readonly string dataDir = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");

        /// <summary>Starts the app on a device of the manufacturer (its scanner: "Honeywell", "Zebra", "POINTMOBILE").</summary>
        public RunningApp(string serverUrl, string manufacturer = "Google")
        {
            Android.OS.Build.Manufacturer = manufacturer;
            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", Directory.CreateTempSubdirectory("intouch-start").FullName);
            AppStart.Launch(serverUrl);
            WaitUntil(() => SoloDependencyProvider.MainScope != null, "the app's service made no container");
        }

        public static void WaitUntil(Func<bool> done, string what, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!AndroidHost.Invoke(done))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException($"{what} (shown: {AppStart.CurrentPage()?.GetType().Name})", AndroidHost.Crash);
                Thread.Sleep(50);
            }
        }

        /// <summary>The device restarts: the app's process ends, and a new one (not launched) gets the boot broadcast.</summary>
        public void Reboot()
        {
            AndroidHost.Invoke(SoloDependencyProvider.Reset);
            AndroidHost.Stop();
            AndroidHost.Start(AppStart.App);
            AndroidHost.Invoke(() => Application.Context.SendBroadcast(new Intent(Intent.ActionBootCompleted)));
        }

        public void Dispose()
        {
            // Dialogs still open close with the app (as if dismissed), so the next app starts without them.
            AndroidHost.Invoke(() =>
            {
                foreach (var alert in Xamarin.Forms.Platform.Android.PlatformDialogs.Alerts)
                    Xamarin.Forms.Platform.Android.PlatformDialogs.Answer(alert, false);
                foreach (var sheet in Xamarin.Forms.Platform.Android.PlatformDialogs.ActionSheets)
                    Xamarin.Forms.Platform.Android.PlatformDialogs.Answer(sheet, sheet.Cancel);
            });
            // The app's container goes while its process still runs, so what it holds can let go of Android.
            AndroidHost.Invoke(SoloDependencyProvider.Reset);
            AndroidHost.Stop();
            foreach (var snackbar in Google.Android.Material.Snackbar.Snackbar.Shown)
                snackbar.Dismiss(); // they go with the process (its main loop no longer times them out)
            Plugin.Media.CrossMedia.CameraImages.Clear(); // what a test put before the camera and no step took
            Android.OS.Build.Manufacturer = "Google";
            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", dataDir);
        }
    }
}
