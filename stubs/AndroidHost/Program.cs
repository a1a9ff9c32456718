// The start command: runs the app on the host stand-in until Ctrl+C, printing each page it shows and each alert.
//   dotnet run --project stubs/AndroidHost [-- <server url>]   (or INTOUCH_SERVER_URL; default http://127.0.0.1:5080/api/v1)
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace InTouchStart
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("INTOUCH_SERVER_URL") ?? AppStart.DefaultServerUrl;
            var dataDir = AppStart.Prepare(server);
            Console.WriteLine($"Server: {server}  Data: {dataDir}");
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                AndroidHost.Stop();
            };
            PlatformDialogs.Changed += (s, e) =>
            {
                if (s is Xamarin.Forms.Internals.AlertArguments alert && PlatformDialogs.Alerts.Contains(alert))
                    Console.WriteLine($"Alert: {alert.Title}: {alert.Message}");
            };
            new Thread(PrintPages) { IsBackground = true }.Start();
            try
            {
                AndroidHost.Run(AppStart.App);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app crashed: " + e);
                return 1;
            }
        }

        private static void PrintPages()
        {
            Xamarin.Forms.Page shown = null;
            while (true)
            {
                Thread.Sleep(200);
                if (!AndroidHost.IsRunning || Xamarin.Forms.Application.Current == null)
                    continue;
                Xamarin.Forms.Page page;
                try
                {
                    page = AppStart.CurrentPage();
                }
                catch (InvalidOperationException)
                {
                    continue; // the app has stopped
                }

                if (page != null && page != shown)
                {
                    shown = page;
                    Console.WriteLine($"Page: {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\"")}");
                }
            }
        }
    }
}
