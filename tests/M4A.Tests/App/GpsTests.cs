using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;
    using static SynchronisationTests;

    public class GpsTests
    {
        /// <summary>The service's notification of a GPS that gives no position.</summary>
        private const int GpsNotification = 11;

        // The GPS receiver's fix is kept and the next pass reports it (SendGpsDatas); the GPS switched off is told by
        // the service's notification until a fix comes again.
        [Fact]
        public void Positions_are_reported_and_a_GPS_switched_off_is_told()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Notification(MessageNotification, n => true, "the first pass did not come"); // the positions name the session it downloads
            var locations = AndroidHost.Invoke(() => (LocationManager)Application.Context.GetSystemService(Context.LocationService));

            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 51.3397, Longitude = 12.3731, Accuracy = 8 });
            WaitUntil(() => AllReceived<List<GpsPoint>>(server, Routes.SendGpsData).SelectMany(p => p).Any(p => p.Latitude == 51.3397m && p.Longitude == 12.3731m), "the position was not reported", 30);

            locations.SetTestProviderEnabled(LocationManager.GpsProvider, false);
            var off = AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.GpsInfo_Off));
            Notification(GpsNotification, n => n.ContentText == off, "the GPS switched off was not notified");
            locations.SetTestProviderEnabled(LocationManager.GpsProvider, true);
            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 51.05, Longitude = 13.74, Accuracy = 8 });
            WaitUntil(() => !AndroidHost.Notifications.ContainsKey(GpsNotification), "the GPS notification stays");
        }
    }
}
