using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using InTouchServer;
using InTouchStart;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Start
{
    using static Ui;

    public class LoginTests
    {
        // The start as the README runs it, against the server replacement: the user types the company id and PIN, then
        // driver, vehicle and PIN, and lands on the main menu, whose tour list shows the vehicle's tours from the server.
        [Fact]
        public void UserLogsInToMainMenuWithServersTours()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);

            LogIn();

            var expected = server.State.Companies.Single(c => c.CompanyId == 4711).Vehicles.Single(v => v.Login == "T1").Tours.Select(t => t.Id).OrderBy(id => id).ToList();
            var tours = WaitFor<ToursListPage>(page => ShownTours(page).Count == expected.Count);
            Assert.True(AndroidHost.Invoke(() => tours.Parent?.Parent is MainMenuPage), "The tour list is a tab (in its navigation page) of the main menu.");
            Assert.Equal(expected, AndroidHost.Invoke(() => ShownTours(tours).Select(t => t.Tour.Id).OrderBy(id => id).ToList()));
        }

        // A wrong company PIN, an unknown vehicle and a wrong vehicle PIN each keep the user on the page with its error;
        // a driver logged in on another device is told, and the login forced on the alert ends the other session.
        [Fact]
        public void LoginErrorsAreShownAndADuplicateLoginIsForced()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);

            LogInCompany("9999");
            WaitFor<CompanyLoginPage>(page => Shows(page, Strings.CompanyLogOn_LoginErrorMessage));

            // The rejected field is emptied.
            LogIn(vehicle: "T9");
            WaitFor<VehicleLoginPage>(page => Shows(page, Strings.CompanyLogOn_LoginErrorMessage) && Field(page, Strings.LogOn_VehicleIDLabel).Text == "");
            LogInVehicle(vehiclePin: "1112");
            WaitFor<VehicleLoginPage>(page => Shows(page, Strings.CompanyLogOn_LoginErrorMessage) && Field(page, Strings.LogOn_DriverPinLabel).Text == "");

            lock (server.State)
                server.State.Login(new InTouchLoginDto { CompanyId = 4711, CompanyPin = 1234, VehicleLogin = "T2", VehiclePin = 2222, DriverLogin = "D100", SimId = "other" });
            LogInVehicle();
            WaitFor<VehicleLoginPage>(page => Shows(page, Strings.LogOn_DuplicatedDriverLogin));
            Answer(Strings.LogOn_DuplicateLoginDetected, true);
            WaitFor<ToursListPage>(page => true);
            lock (server.State)
                Assert.Equal(new[] { "D100/T1" }, server.State.Sessions.Values.Where(s => s.Active).Select(s => s.DriverLogin + "/" + s.VehicleLogin));
        }

        // Another app shares the login (SEND with the intouch.* extras): the app logs in with them and shows the main menu.
        [Fact]
        public void RemoteLoginFromAnotherAppLogsIn()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            WaitFor<CompanyLoginPage>(page => true);

            AndroidHost.Invoke(() => Android.App.Application.Context.StartActivity(new Intent(Intent.ActionSend).AddCategory(Intent.CategoryDefault).SetType("text/plain")
                .AddFlags(ActivityFlags.NewTask).PutExtra("intouch.companyid", 4711).PutExtra("intouch.companypin", 1234)
                .PutExtra("intouch.vehicleid", "T2").PutExtra("intouch.vehiclepin", 2222).PutExtra("intouch.driverid", "D200")));

            WaitFor<ToursListPage>(page => true);
            lock (server.State)
                Assert.Equal(("D200", "T2"), server.State.Sessions.Values.Where(s => s.Active).Select(s => (s.DriverLogin, s.VehicleLogin)).Single());
        }

        // Log out on the settings tab, confirmed: the server's session ends and the vehicle login page is shown.
        [Fact]
        public void LogOutEndsTheSessionAndShowsTheLoginPage()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogIn();
            WaitFor<ToursListPage>(page => true);

            TapText(((NavigationPage)Tab(Strings.Menu_Settings)).CurrentPage, Strings.Options_LogOut);
            Answer(Strings.Menu_DriverLogout, true);

            WaitFor<VehicleLoginPage>(page => true);
            lock (server.State)
            {
                Assert.False(server.State.Sessions.Values.Single().Active);
                Assert.Contains(server.State.Received, r => r.Route == Routes.LogoutSession);
            }
        }

        private static List<IToursListElementViewModel> ShownTours(Page page) =>
            ((IEnumerable)Descendants(page).OfType<CollectionView>().Single().ItemsSource)?.Cast<IToursListElementViewModel>().ToList() ?? new List<IToursListElementViewModel>();
    }
}
