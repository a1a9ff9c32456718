/*
 * A single test visits each tab of the main menu and then changes the driving state. The tours
 * page found first fixes which instance the Tour tab must show again at the end. The driving-state
 * icon is read once from the menu's title view, and its ImageSource is compared before and after
 * the choice. The server has to receive a driving period with the chosen state.
 */
using System.Linq;
using Android.App;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class MainMenuTests
    {
        // Each tab of the main menu shows its page with its own view model; the driving state chosen from the title
        // bar's icon goes to the server and the icon follows it.
        [Fact]
        public void TabsShowTheirPagesAndTheChosenDrivingStateIsSent()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogIn();
            var tours = WaitFor<ToursListPage>(page => true);
            // The tours page sits in a NavigationPage inside the MainMenuPage, so the menu is its
            // grandparent; this is read on the UI thread.
            var menu = AndroidHost.Invoke(() => (MainMenuPage)tours.Parent.Parent);

            // Tab returns the tab's page, which is a NavigationPage, so the check is made on its
            // current page.
            Assert.IsAssignableFrom<IMessageListViewModel>(((NavigationPage)Tab(Strings.Menu_Messages)).CurrentPage.BindingContext);
            Assert.IsAssignableFrom<IDocumentsViewModel>(((NavigationPage)Tab(Strings.Menu_Documents)).CurrentPage.BindingContext);
            Assert.IsAssignableFrom<ISettingsViewModel>(((NavigationPage)Tab(Strings.Menu_Settings)).CurrentPage.BindingContext);
            // Assert.Same requires the very same page instance as before, not a newly built one.
            Assert.Same(tours, ((NavigationPage)Tab(Strings.Menu_Tour)).CurrentPage);

            // Single requires that the title view holds exactly one toolbar item, the
            // driving-state icon.
            var icon = AndroidHost.Invoke(() => ((CustomTitleView)NavigationPage.GetTitleView(menu)).ToolbarItems.Single());
            var before = icon.ImageSource;
            ToolbarItem(menu, null);
            Choose(Strings.Menu_DrivingState_Title, Strings.DrivingState_Work);

            // The icon must both differ from the old image and equal the view model's
            // DrivingStateIcon, so a change to some other image fails.
            RunningApp.WaitUntil(() => icon.ImageSource != before && icon.ImageSource == ((IMainMenuViewModel)menu.BindingContext).DrivingStateIcon, "the icon did not change");
            Received<DrivingPeriodDto>(server, Routes.SendDrivingPeriod, period => period.Status == DrivingState.Work);
        }
    }
}
