// The M4A app's start command: runs the older app on the host stand-in until Ctrl+C, printing each activity it shows and
// each dialog.
//   dotnet run --project stubs/M4AHost [-- <server url>]   (or INTOUCH_M4A_SERVER_URL; default M4AStart.DefaultServerUrl)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;

namespace M4AStart
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("INTOUCH_M4A_SERVER_URL") ?? M4AStart.DefaultServerUrl;
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                AndroidHost.Stop();
            };
            try
            {
                M4AStart.Launch(server);
                Console.WriteLine($"Server: {server}  Data: {AndroidHost.DataDirectory}");
                Print();
                if (AndroidHost.Crash != null)
                    throw AndroidHost.Crash;
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app crashed: " + e);
                return 1;
            }
        }

        /// <summary>Prints each activity that comes to the front and each dialog that opens, until the app stops.</summary>
        private static void Print()
        {
            Activity shown = null;
            var dialogs = new HashSet<AlertDialog>();
            while (AndroidHost.IsRunning)
            {
                Thread.Sleep(200);
                try
                {
                    var activity = AndroidHost.ResumedActivity;
                    if (activity != null && activity != shown)
                    {
                        shown = activity;
                        Console.WriteLine($"Activity: {activity.GetType().Name}{(string.IsNullOrEmpty(activity.Title) ? string.Empty : " \"" + activity.Title + "\"")}");
                    }

                    foreach (var dialog in AndroidHost.Dialogs.Where(dialogs.Add))
                        Console.WriteLine($"Dialog: {dialog.Title}{(dialog.Title != null && dialog.Message != null ? ": " : string.Empty)}{dialog.Message} [{string.Join(", ", dialog.ButtonTexts)}]");
                    dialogs.IntersectWith(AndroidHost.Dialogs);
                }
                catch (InvalidOperationException)
                {
                    // the app has stopped
                }
            }
        }
    }
}
