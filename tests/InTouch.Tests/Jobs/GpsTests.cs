/*
 * A single test drives the geofence on the mocked GPS provider. The seed turns on automatic
 * arrival and departure, hides the loading rights, and marks the first tour as active. Two test
 * fixes, one at the first stop and one far away, should each produce a snackbar, a station status
 * on the server and GPS points. Every server check runs inside WaitUntil, because statuses and
 * positions are sent at the app's own pace.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Google.Android.Material.Snackbar;
using InTouch.Tests.Start;
using InTouchServer;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Xunit;
using static InTouch.Tests.Jobs.SynchronisationTests;

namespace InTouch.Tests.Jobs
{
    public class GpsTests
    {
        // With arrival and departure set automatically (no loading steps between), the truck's fix at the running
        // tour's first stop (a loading stop) makes it arrived, a fix far off makes it departed; the app tells the driver
        // each time, and the server gets both statuses and the positions.
        [Fact]
        public void PositionsAreSentAndStopsArrivedAndDepartedByGeofence()
        {
            var seed = Seed.With(seed =>
            {
                var configuration = Seed.Configuration(seed);
                // One chained assignment sets both switches to true, and the next line sets both
                // rights to "Hidden".
                configuration["SetArrivalAutomatically"] = configuration["SetDepartureAutomatically"] = true;
                configuration["UserRightBeginLoadingUnloading"] = configuration["UserRightEndLoadingUnloading"] = "Hidden";
                // Tour 0 of the first vehicle of the first company is the tour set to run; stop
                // 5011 is its first stop.
                seed["Companies"][0]["Vehicles"][0]["Tours"][0]["Status"] = "Active";
            });
            using var server = InTouchServerHost.Start("http://127.0.0.1:0", seed);
            using var app = new RunningApp(server.Url);
            LogInAndDownload();
            var locations = (LocationManager)Application.Context.GetSystemService(Context.LocationService);

            // The fix is given an accuracy of 8 metres.
            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 52.5304, Longitude = 13.3847, Accuracy = 8 });
            RunningApp.WaitUntil(() => Snackbar.Shown.Any(s => s.Text == Strings.Notification_Geofence_Arrival), "no arrival told");
            // Received is called without a predicate here, so the whole list is read again on each
            // poll.
            RunningApp.WaitUntil(() => Received<StationStatusDto>(server, Routes.SendStationStatus).Any(s => s.StationId == 5011 && s.Status == StationStatus.Arrived), "arrival not sent");

            // This fix is about 19 km from the first one: 0.13° of latitude is about 14.5 km, and
            // 0.185° of longitude at 52.5° is about 12.5 km.
            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 52.40, Longitude = 13.20, Accuracy = 8 });
            RunningApp.WaitUntil(() => Snackbar.Shown.Any(s => s.Text == Strings.Notification_Geofence_Departure), "no departure told");
            RunningApp.WaitUntil(() => Received<StationStatusDto>(server, Routes.SendStationStatus).Any(s => s.StationId == 5011 && s.Status == StationStatus.Departed), "departure not sent");
            // All sent batches are flattened, and the coordinates are compared as decimals, so one
            // sent point has to equal the second fix exactly.
            RunningApp.WaitUntil(() => Received<System.Collections.Generic.List<GpsPoint>>(server, Routes.SendGpsData).SelectMany(p => p).Select(p => (p.Latitude, p.Longitude)).Contains((52.40m, 13.20m)), "positions not sent");
        }
    }
}
