/*
 * Checks the driver's notifications and warnings end to end: the tour and message notifications of
 * the first download, the GPS warning after the provider is switched back on and its removal by a
 * fix, a snackbar for a scanned code that matches no running tour, and the warning after the data
 * connection is lost. Each test starts its own server on a free port and its own app. The app
 * posts notifications asynchronously, so the host's notification map is polled with WaitUntil
 * rather than read once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Android.App;
using Android.Content;
using Android.Locations;
using Com.Honeywell.Aidc;
using Google.Android.Material.Snackbar;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Xunit;

namespace InTouch.Tests.Jobs
{
    public class NotificationTests
    {
        // The first download gives the driver notifications of the new tour and of dispatch's message; GPS switched
        // back on warns of no signal until the first fix; a barcode read (on a Honeywell device) that matches no
        // running tour is told.
        [Fact]
        public void ToursMessagesGpsLossAndBarcodesAreTold()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            // The Honeywell device profile gives the app a built-in scanner for the barcode step.
            using var app = new RunningApp(server.Url, "Honeywell");
            SynchronisationTests.LogInAndDownload();
            // A snapshot taken once after the first download; later notifications are not in it.
            var shown = AndroidHost.Notifications.Values.Select(n => (n.ContentTitle, n.ContentText)).ToList();
            Assert.Contains(shown, n => n.ContentTitle == Strings.Notification_TourNew && n.ContentText.StartsWith("From Berlin"));
            Assert.Contains((Strings.Notification_MessageTitle, "Please call dispatch before unloading in Leipzig."), shown);

            var locations = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            // Switching the test provider off and on again is what raises the warning; no location
            // has been set yet, so there is no fix.
            locations.SetTestProviderEnabled(LocationManager.GpsProvider, false);
            locations.SetTestProviderEnabled(LocationManager.GpsProvider, true);
            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.Any(n => n.ContentTitle == Strings.Connection_Error_No_GPS), "no GPS warning");
            // Any fix from the provider is enough to clear the warning.
            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 51.34, Longitude = 12.37, Accuracy = 8 });
            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.All(n => n.ContentTitle != Strings.Connection_Error_No_GPS), "the GPS warning stays");

            // Scan fails until the scanner has been switched on, so it is retried.
            RunningApp.WaitUntil(() => BarcodeReader.Scan("340123450000000017"), "the scanner was not on");
            RunningApp.WaitUntil(() => Snackbar.Shown.Any(s => s.Text == string.Format(Strings.Notification_Barcode_NotFound, "340123450000000017")), "the read was not told");
        }

        // The data connection lost (for the observer's warning span, here shortened from 5 minutes) warns the
        // logged in driver; the warning goes when the connection is back.
        [Fact]
        public void DataConnectionLossIsWarnedAfterItsSpan()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            Ui.LogIn();
            Ui.WaitFor<Pelbevio.InTouch.XForms.Views.ToursListPage>(p => true);
            // Looked up by type name among the startable tasks; Single throws unless exactly one
            // matches.
            var observer = SoloDependencyProvider.MainScope.Resolve<IEnumerable<IStartableTask>>().Single(t => t.GetType().Name == "ConnectionStateObserver");
            // Set after login, on the instance in the main scope, so the running observer uses the
            // shortened span.
            observer.GetType().GetField("connectivityWarningTimeSpan", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(observer, TimeSpan.FromSeconds(3));

            AndroidHost.SetDataConnection(false);
            // Checked at once after the loss: the warning must wait for the span to pass.
            Assert.DoesNotContain(AndroidHost.Notifications.Values, n => n.ContentTitle == Strings.Connection_Error_No_Data);
            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.Any(n => n.ContentTitle == Strings.Connection_Error_No_Data), "no data connection warning");
            AndroidHost.SetDataConnection(true);
            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.All(n => n.ContentTitle != Strings.Connection_Error_No_Data), "the data connection warning stays");
        }
    }
}
