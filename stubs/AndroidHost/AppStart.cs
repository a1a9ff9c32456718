// The start of the app on the host, as Android starts it: the app's data folder and server address, its resource
// values, then the launcher activity. The console program and the tests start the app this way.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Pelbevio.Mobile.Common;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace InTouchStart
{
    public static class AppStart
    {
        public const string DefaultServerUrl = "http://127.0.0.1:5080/api/v1";

        /// <summary>The preference under which the app keeps its server's address (RestMobileServiceFactory).</summary>
        private const string ServerUrlPreferenceKey = "19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71";

        public static Assembly App => typeof(Pelbevio.InTouch.XForms.Droid.Resource).Assembly;

        /// <summary>
        /// Sets INTOUCH_DATA_DIR if unset (default: local application data/InTouch) as the app's data folder, points
        /// the app at the server, and gives the host the app's package name and resource values.
        /// </summary>
        public static string Prepare(string serverUrl)
        {
            var dataDir = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");
            if (string.IsNullOrWhiteSpace(dataDir))
            {
                dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InTouch");
                Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", dataDir);
            }

            AndroidHost.DataDirectory = dataDir;
            AppPreferences.Save(ServerUrlPreferenceKey, serverUrl);
            var resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            AndroidHost.PackageName = (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root.Attribute("package");
            AndroidHost.LoadResources(typeof(Pelbevio.InTouch.XForms.Droid.Resource), Path.Combine(resources, "values"));
            return dataDir;
        }

        /// <summary>Starts the app's process and launches it, as a tap on its icon does.</summary>
        public static void Launch(string serverUrl)
        {
            Prepare(serverUrl);
            AndroidHost.Start(App);
            AndroidHost.Launch();
        }

        /// <summary>The page the user sees: the top modal page, else the main page, through navigation and tabs.</summary>
        public static Page CurrentPage() => AndroidHost.Invoke(() =>
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                var inner = page switch
                {
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabs => tabs.CurrentPage,
                    FlyoutPage flyout => flyout.Detail,
                    _ => null,
                };
                if (inner == null)
                    return page;
                page = inner;
            }
        });
    }
}
