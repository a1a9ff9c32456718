using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class SettingsTests
    {
        // The settings tab shows the vehicle's plate, the driver, the app's version, the last sync and the last fix;
        // a tap on the last sync syncs at once (long before the one-minute timer), and night mode darkens the texts.
        [Fact]
        public void SettingsShowTheSessionSyncNowAndSwitchToNightMode()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0", SynchronisationTests.OneMinuteSeed);
            using var app = new RunningApp(server.Url);
            SynchronisationTests.LogInAndDownload();
            ((LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService)).SetTestProviderLocation(LocationManager.GpsProvider,
                new Location(LocationManager.GpsProvider) { Latitude = 52.5304, Longitude = 13.3847, Accuracy = 8 });
            var version = AndroidHost.Invoke(() => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName);
            var settings = ((NavigationPage)Tab(Strings.Menu_Settings)).CurrentPage;

            Label Shown(Func<string, bool> text) => Descendants(settings).OfType<Label>().FirstOrDefault(l => l.Text != null && text(l.Text) && Ui.Shown(l));
            RunningApp.WaitUntil(() => new[] { "B-IT 101", "Anna Berger", version }.All(t => Shows(settings, t))
                && Shown(t => t.StartsWith("52.5304, 13.3847 (")) != null && Shown(t => DateTime.TryParse(t, out _)) != null, "the session is not shown");

            // The fix is sent with the next pass; passes closer together than the app's minimum interval are skipped.
            Thread.Sleep(TimeSpan.FromSeconds(15));
            int Sent() { lock (server.State) return server.State.Received.Count(r => r.Route == Routes.SendGpsData); }
            var before = Sent();
            TapText(settings, AndroidHost.Invoke(() => Shown(t => DateTime.TryParse(t, out _)).Text));
            RunningApp.WaitUntil(() => Sent() > before, "the tap did not sync", 10);

            var night = AndroidHost.Invoke(() => Descendants(settings).OfType<Switch>().Single());
            AndroidHost.Invoke(() => night.IsToggled = true);
            RunningApp.WaitUntil(() => Descendants(settings).OfType<Label>().Single(l => l.Text == Strings.Options_Car).TextColor
                == (Color)Xamarin.Forms.Application.Current.Resources["Color.Text.Primary_Dark"], "night mode did not switch the theme");
        }
    }
}
