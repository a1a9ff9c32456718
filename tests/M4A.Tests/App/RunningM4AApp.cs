using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using InTouchServer;

namespace M4A.Tests.App
{
    /// <summary>The M4A app started as its start command starts it, with a data folder of its own; disposing ends its process.</summary>
    internal sealed class RunningM4AApp : IDisposable
    {
        private readonly string dataDir = Directory.CreateTempSubdirectory("m4a-start").FullName;

        public RunningM4AApp(string serverUrl)
        {
            Environment.SetEnvironmentVariable("INTOUCH_M4A_DATA_DIR", this.dataDir);
            M4AStart.M4AStart.Launch(serverUrl);
        }

        public static void WaitUntil(Func<bool> done, string what, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!AndroidHost.Invoke(done))
            {
                if (DateTime.UtcNow > end || AndroidHost.Crash != null)
                    throw new TimeoutException($"{what} (shown: {AndroidHost.ResumedActivity?.GetType().Name})", AndroidHost.Crash);
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until an activity of the type is in front, and gives it.</summary>
        public static T WaitFor<T>(Func<T, bool> ready = null) where T : Activity
        {
            T shown = null;
            WaitUntil(() => (shown = AndroidHost.ResumedActivity as T) != null && (ready == null || ready(shown)), $"{typeof(T).Name} was not shown");
            return shown;
        }

        /// <summary>The view of the id in the activity in front, once it is there and visible.</summary>
        public static T View<T>(int id) where T : View
        {
            T view = null;
            WaitUntil(() => (view = AndroidHost.ResumedActivity?.FindViewById<T>(id)) != null && view.Visibility == ViewStates.Visible, $"view {id} was not shown");
            return view;
        }

        public static void Type(int id, string text)
        {
            var edit = View<EditText>(id);
            AndroidHost.Invoke(() => edit.Text = text);
        }

        public static void Tap(int id)
        {
            var view = View<View>(id);
            AndroidHost.Invoke(() => view.PerformClick());
        }

        /// <summary>Waits for a dialog whose message or title contains the text, and gives it.</summary>
        public static AlertDialog Dialog(string text)
        {
            AlertDialog dialog = null;
            WaitUntil(() => (dialog = AndroidHost.Dialogs.FirstOrDefault(d => (d.Message ?? string.Empty).Contains(text) || (d.Title ?? string.Empty).Contains(text))) != null, $"no dialog \"{text}\"");
            return dialog;
        }

        /// <summary>The device restarts: the app's process ends, and a new one (not launched) gets the boot broadcast.</summary>
        public void Reboot()
        {
            AndroidHost.Stop();
            AndroidHost.Start(M4AStart.M4AStart.App);
            AndroidHost.Invoke(() => Application.Context.SendBroadcast(new Android.Content.Intent(Android.Content.Intent.ActionBootCompleted)));
        }

        /// <summary>The server replacement on the seed, whose company configuration has the given settings (by name).</summary>
        public static InTouchServerHost StartServer(object configuration)
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            foreach (var setting in configuration.GetType().GetProperties())
                seed["Companies"][0]["Configuration"][setting.Name] = JsonValue.Create(setting.GetValue(configuration));
            var path = Path.GetTempFileName();
            File.WriteAllText(path, seed.ToJsonString());
            try
            {
                return InTouchServerHost.Start("http://127.0.0.1:0", path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Waits (off the main loop) until the server replacement has received a call of the route whose body fits.</summary>
        public static T Received<T>(InTouchServerHost server, string route, Func<T, bool> fits = null, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                lock (server.State)
                {
                    var found = server.State.Received.Where(r => r.Route == route).Select(r => r.Body).OfType<T>().FirstOrDefault(b => fits == null || fits(b));
                    if (found != null)
                        return found;
                }

                if (DateTime.UtcNow > end || AndroidHost.Crash != null)
                    throw new TimeoutException($"the server received no fitting {route}", AndroidHost.Crash);
                System.Threading.Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            AndroidHost.Stop();
            Environment.SetEnvironmentVariable("INTOUCH_M4A_DATA_DIR", null);
            try
            {
                Directory.Delete(this.dataDir, true);
            }
            catch (IOException)
            {
                // a file the ended process still held
            }
        }
    }
}
