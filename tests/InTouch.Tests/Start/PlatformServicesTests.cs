using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Autofac;
using InTouchStart;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Android.Service;
using Pelbevio.Mobile.Contracts;
using Xunit;

namespace InTouch.Tests.Start
{
    public class PlatformServicesTests
    {
        // A fix of the device's GPS (fed as Android's mock locations are) becomes the app's position, in time; the GPS
        // switched off in the settings leaves no position.
        [Fact]
        public void GpsFixIsTheAppsPositionUntilGpsIsSwitchedOff()
        {
            using var app = new RunningApp(AppStart.DefaultServerUrl);
            var gps = AndroidHost.Invoke(() => SoloDependencyProvider.MainScope.Resolve<IGps>());
            var locations = (LocationManager)Application.Context.GetSystemService(Context.LocationService);

            locations.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 51.34, Longitude = 12.37, Accuracy = 8 });
            RunningApp.WaitUntil(() => gps.GpsState == GpsState.GpsInTime, "no fix");
            Assert.True(gps.IsEnabled);
            Assert.Equal((51.34, 12.37, true), (gps.Position.Latitude, gps.Position.Longitude, gps.Position.LatitudeValid));

            locations.SetTestProviderEnabled(LocationManager.GpsProvider, false);
            RunningApp.WaitUntil(() => gps.GpsState == GpsState.Disabled, "GPS still on");
            Assert.Null(gps.Position);
            Assert.False(gps.IsEnabled);
        }

        // The screen stays on while the device charges: the system's battery broadcast reaches the app through Essentials'
        // Battery, and the running activity's window keeps the screen on until the device is unplugged.
        [Fact]
        public void ScreenIsKeptOnWhileCharging()
        {
            using var app = new RunningApp(AppStart.DefaultServerUrl);

            Battery(BatteryStatus.Charging, plugged: 1);
            RunningApp.WaitUntil(() => KeepsScreenOn(), "the screen may go off while charging");

            Battery(BatteryStatus.Discharging, plugged: 0);
            RunningApp.WaitUntil(() => !KeepsScreenOn(), "the screen is kept on on battery");
        }

        private static void Battery(BatteryStatus status, int plugged) => Application.Context.SendStickyBroadcast(
            new Intent(Intent.ActionBatteryChanged).PutExtra(BatteryManager.ExtraStatus, (int)status).PutExtra(BatteryManager.ExtraPlugged, plugged).PutExtra(BatteryManager.ExtraLevel, 80).PutExtra(BatteryManager.ExtraScale, 100));

        private static bool KeepsScreenOn() => AndroidHost.ResumedActivity?.Window.Attributes.Flags.HasFlag(WindowManagerFlags.KeepScreenOn) == true;

        // A timer's alarm goes as Android sends it: the alarm manager's broadcast reaches the AlarmReceiver, which
        // wakes the service, and the service hands it to the alarm provider, which runs the timer.
        [Fact]
        public void AlarmRunsTheTimerThroughReceiverAndService()
        {
            using var app = new RunningApp(AppStart.DefaultServerUrl);
            var alarms = AndroidHost.Invoke(() => SoloDependencyProvider.MainScope.Resolve<IAlarmProvider>());
            int runs = 0;
            alarms.CreateTimer(token => Interlocked.Increment(ref runs), "StartTest", null);

            alarms.StartTimer("StartTest", TimeSpan.FromMilliseconds(100), TimeSpan.FromHours(1));
            RunningApp.WaitUntil(() => runs == 1 && BackgroundService.WakeLock?.IsHeld == false, "the timer did not run");
        }
    }
}
