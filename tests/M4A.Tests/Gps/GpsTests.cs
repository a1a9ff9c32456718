/*
 * Checks that a location fix pushed through Android's test provider reaches the Gps object, as
 * both the LocationChanged event and its Location and GpsState. Each test starts the host in the
 * constructor and stops it in Dispose.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using M4A.Tests.DataAccess;
using Pelbevio.Mobile.Contracts;
using Xunit;

namespace M4A.Tests.Gps
{
    /// <summary>
    /// 024's GPS on the device: the fixes of the GPS receiver are what the M4A engine stores and sends.
    /// </summary>
    public sealed class GpsTests : IDisposable
    {
        private readonly FakeMobileService device = new FakeMobileService();

        public GpsTests()
        {
            AndroidHost.Start(typeof(Pelbevio.Mobile.Gps.GpsPosition).Assembly);
            // The fake device answers both service lookups itself.
            this.device.Services[typeof(IAlarmProvider)] = this.device;
            this.device.Services[typeof(IApplicationSettingsStore)] = this.device;
        }

        public void Dispose() => AndroidHost.Stop();

        [Fact]
        public async Task A_fix_of_the_receiver_becomes_the_position_and_is_reported()
        {
            var gps = new Pelbevio.Mobile.Gps.Gps(this.device);
            // TrySetResult keeps any later fixes from throwing once the first one has completed
            // the task.
            var reported = new TaskCompletionSource<IGpsPosition>();
            // The handler is attached before Open and before the fix is injected.
            gps.LocationChanged += (s, e) => reported.TrySetResult(e.Position);
            gps.Open();

            var locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            locationManager.SetTestProviderLocation(LocationManager.GpsProvider, new Location(LocationManager.GpsProvider) { Latitude = 52.52, Longitude = 13.405, Accuracy = 8 });

            // Fails with a TimeoutException if no event arrives within ten seconds.
            var position = await reported.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal((52.52, 13.405, GpsState.Fix), (position.Latitude, position.Longitude, gps.GpsState));
            // The reported position must be the same instance that Location holds.
            Assert.Same(position, gps.Location);
            gps.Close();
        }
    }
}
