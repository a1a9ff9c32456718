// The start of the M4A app (012) on the host, as Android starts it: the app's data folder, its resource values,
// layouts and menus, the launcher activity, and the server's address, which goes to the app's MobileServiceFactory.WebServiceUrl
// (where the company's GetClientUrl answer goes too). The console program and the M4A tests start the app this way.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using IBinder = Android.OS.IBinder;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Presentation.M4A;
using Pelbevio.Mobile.Contracts;

namespace M4AStart
{
    public static class M4AStart
    {
        /// <summary>The server replacement's SOAP service (stubs/InTouchServer, MobileSoapService.Path).</summary>
        public const string DefaultServerUrl = "http://127.0.0.1:5080/intouchMobileWcf257_1/MobileService.svc";

        public static Assembly App => typeof(Pelbevio.InTouch.Presentation.Resource).Assembly;

        /// <summary>
        /// Sets INTOUCH_M4A_DATA_DIR if unset (default: local application data/InTouchM4A) as the app's data folder and
        /// gives the host the app's resource values, layouts and menus.
        /// </summary>
        public static string Prepare()
        {
            var dataDir = Environment.GetEnvironmentVariable("INTOUCH_M4A_DATA_DIR");
            if (string.IsNullOrWhiteSpace(dataDir))
            {
                dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InTouchM4A");
                Environment.SetEnvironmentVariable("INTOUCH_M4A_DATA_DIR", dataDir);
            }

            Directory.CreateDirectory(dataDir);
            AndroidHost.DataDirectory = dataDir;
            var resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            AndroidHost.LoadResources(typeof(Pelbevio.InTouch.Presentation.Resource), Path.Combine(resources, "values"));
            AndroidHost.LoadLayouts(typeof(Pelbevio.InTouch.Presentation.Resource), Path.Combine(resources, "layout"));
            AndroidHost.LoadMenus(typeof(Pelbevio.InTouch.Presentation.Resource), Path.Combine(resources, "menu"));
            return dataDir;
        }

        /// <summary>Starts the app's process, hands the server's address to its service, and launches it.</summary>
        public static void Launch(string serverUrl)
        {
            Prepare();
            AndroidHost.Start(App);
            SetServerUrl(serverUrl);
            AndroidHost.Launch();
        }

        /// <summary>Sets the app's web service address (its MobileServiceFactory).</summary>
        public static void SetServerUrl(string serverUrl) => GetAppService<IMobileServiceFactory>().WebServiceUrl = serverUrl;

        /// <summary>Binds the app's service, as its activities do (the binding stays, so the service does not end with it), and
        /// gives what its container holds for the type.</summary>
        public static T GetAppService<T>()
        {
            using var connected = new ManualResetEventSlim();
            var connection = new Connection(connected);
            AndroidHost.Invoke(() => Application.Context.BindService(new Intent(Application.Context, typeof(InTouchService)), connection, Bind.AutoCreate));
            if (!connected.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The app's service did not bind.", AndroidHost.Crash);
            return (T)connection.Provider.GetService(typeof(T));
        }

        private sealed class Connection : Java.Lang.Object, IServiceConnection
        {
            private readonly ManualResetEventSlim connected;

            public Connection(ManualResetEventSlim connected) => this.connected = connected;

            public IMobileServiceProvider Provider { get; private set; }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                Provider = (IMobileServiceProvider)service;
                connected.Set();
            }

            public void OnServiceDisconnected(ComponentName name)
            {
            }
        }
    }
}
