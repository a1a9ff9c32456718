/*
 * End-to-end tests of the two-step log-on (company, then vehicle and driver) and of log-out,
 * against an in-process server. The shared LogOn helper fills both steps with the seed's values
 * and waits for the grid menu; the other test files use it and SoapUrl too. Refused log-ons are
 * checked by AssertRefused: the step's error text, the step kept, and no session on the server.
 * The server's state is read under its lock, since its request handling runs alongside the test.
 */
using System;
using System.Linq;
using Android.App;
using InTouchServer;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class LogOnTests
    {
        /// <summary>The server replacement's SOAP address, on the port the in-process server took.</summary>
        internal static string SoapUrl(InTouchServerHost server) => server.Url[..^InTouchServerHost.ApiRoot.Length] + MobileSoapService.Path;

        /// <summary>Company 4711, then vehicle T1 (PIN 1111) with driver D100, as the seed has them, up to the grid menu.</summary>
        internal static GridMenuActivity LogOn(string vehicle = "T1", string vehiclePin = "1111", string driver = "D100")
        {
            EnterLogOn(vehicle, vehiclePin, driver);
            return WaitFor<GridMenuActivity>();
        }

        /// <summary>Company 4711 and PIN 1234, then the vehicle, its PIN and the driver sent from the driver step.</summary>
        private static void EnterLogOn(string vehicle, string vehiclePin, string driver)
        {
            // The wait for each step also checks the fragment in the frame, because both steps
            // live in the same activity.
            WaitFor<LogOnFragmentActivity>(a => a.FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame) is CompanyLogOnFragment);
            Type(Resource.Id.CompanyLogOn_companyID, "4711");
            Type(Resource.Id.CompanyLogOn_companyPin, "1234");
            Tap(Resource.Id.CompanyLogOn_Logon);
            WaitFor<LogOnFragmentActivity>(a => a.FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame) is DriverLogOnFragment);
            Type(Resource.Id.LogOn_VehicleLogin, vehicle);
            Type(Resource.Id.LogOn_DriverLogin, driver);
            // The driver is typed before the vehicle PIN; only the final tap sends all three.
            Type(Resource.Id.LogOn_VehiclePin, vehiclePin);
            Tap(Resource.Id.LogOn_logon);
        }

        [Fact]
        public void Logon_reaches_the_grid_menu_and_the_first_pass_downloads_the_vehicles_tours()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(SoapUrl(server));
            LogOn();
            // Sessions is read under the state's lock, because the server updates it while
            // handling the app's requests.
            lock (server.State)
                Assert.Contains(server.State.Sessions.Values, s => s.Active && s.VehicleLogin == "T1" && s.DriverLogin == "D100");
            var communication = M4AStart.M4AStart.GetAppService<IInternetCommunication>();
            WaitUntil(() => communication.AccessTourData()?.Any() == true, "the vehicle's tours were not downloaded");
            // Only tour 501 is expected, so the download must hold exactly that one id.
            Assert.Equal(new[] { 501 }, communication.AccessTourData().Select(t => t.Id));
            Assert.NotNull(AndroidHost.OptionsMenu.FindItem(Resource.Id.Menu_Refresh));
        }

        [Fact]
        public void A_wrong_company_pin_shows_its_error_and_keeps_the_company_step()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(SoapUrl(server));
            WaitFor<LogOnFragmentActivity>(a => a.FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame) is CompanyLogOnFragment);
            Type(Resource.Id.CompanyLogOn_companyID, "4711");
            Type(Resource.Id.CompanyLogOn_companyPin, "9999");
            Tap(Resource.Id.CompanyLogOn_Logon);
            AssertRefused<CompanyLogOnFragment>(server, Resource.Id.CompanyLogOn_ErrorPanel, Resource.Id.CompanyLogOn_ErrorText, Resource.String.CompanyLogOn_LoginErrorMessage);
        }

        /// <summary>The step's error panel shows the message, the step stays, and the server holds no session.</summary>
        private static void AssertRefused<TStep>(InTouchServerHost server, int panel, int text, int message)
        {
            // Waits for the error panel itself to appear before its text is read.
            View<Android.Views.View>(panel);
            Assert.Equal(AndroidHost.Invoke(() => Application.Context.GetString(message)), View<Android.Widget.TextView>(text).Text);
            Assert.IsType<TStep>(AndroidHost.Invoke(() => AndroidHost.ResumedActivity.FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame)));
            lock (server.State)
                Assert.Empty(server.State.Sessions);
        }

        [Fact]
        public void A_wrong_vehicle_pin_shows_its_error_and_keeps_the_driver_step()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(SoapUrl(server));
            EnterLogOn("T1", "1112", "D100");
            AssertRefused<DriverLogOnFragment>(server, Resource.Id.LogOn_ErrorPanel, Resource.Id.LogOn_ErrorText, Resource.String.LogOn_LoginErrorIncorrectVehicleLogin);
        }

        [Fact]
        public void Logout_from_the_grid_menu_ends_the_servers_session()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(SoapUrl(server));
            LogOn();
            // The tap is followed by a confirmation dialog; only its positive button logs out.
            Tap(Resource.Id.GridMenu_Logout2); // the seed's general checklist takes the first log-out tile's place

            Dialog(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.Menu_DriverLogoutConfimation))).Click(Android.Content.DialogButtonType.Positive);
            WaitFor<LogOnFragmentActivity>();
            WaitUntil(() =>
            {
                lock (server.State)
                    return server.State.Sessions.Values.All(s => !s.Active);
            }, "the server's session did not end");
        }
    }
}
