using System;
using System.IO;
using System.Threading;
using Android.App;
using InTouchStart;
using Pelbevio.Mobile.Common;

namespace InTouch.Tests.Start
{
    /// <summary>The app started as the start command starts it, with a data folder of its own; disposing ends its process.</summary>
    internal sealed class RunningApp : IDisposable
    {
        private readonly string dataDir = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");

        public RunningApp(string serverUrl)
        {
            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", Directory.CreateTempSubdirectory("intouch-start").FullName);
            AppStart.Launch(serverUrl);
            WaitUntil(() => SoloDependencyProvider.MainScope != null, "the app's service made no container");
        }

        public static void WaitUntil(Func<bool> done, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(60);
            while (!AndroidHost.Invoke(done))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException($"{what} (shown: {AppStart.CurrentPage()?.GetType().Name})", AndroidHost.Crash);
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // The app's container goes while its process still runs, so what it holds can let go of Android.
            AndroidHost.Invoke(SoloDependencyProvider.Reset);
            AndroidHost.Stop();
            Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", dataDir);
        }
    }
}
