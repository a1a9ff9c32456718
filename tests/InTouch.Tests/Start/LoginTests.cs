using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using InTouchServer;
using InTouchStart;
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

        private static List<IToursListElementViewModel> ShownTours(Page page) =>
            ((IEnumerable)Descendants(page).OfType<CollectionView>().Single().ItemsSource)?.Cast<IToursListElementViewModel>().ToList() ?? new List<IToursListElementViewModel>();
    }
}
