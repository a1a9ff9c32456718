/*
 * Checks that a driving period picked in the action bar both shows there and reaches the server.
 * After logging on, the test taps the action bar's driving-period view and picks Break from the
 * dialog it opens. It then waits for the label to read Break, refreshes, and expects a
 * driving-period call with that state.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class DrivingPeriodTests
    {
        [Fact]
        public void The_driving_period_picked_in_the_action_bar_reaches_the_server()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();

            // The driver taps the action bar's driving period and picks Break from the list it shows.
            Android.Views.View drivingPeriod = null;
            // The options menu and its action view may not exist right after log-on, so both
            // null-conditional steps keep the wait polling instead of throwing.
            WaitUntil(() => (drivingPeriod = AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_DrivingPeriod)?.ActionView) != null, "the action bar shows no driving period");
            AndroidHost.Invoke(() => drivingPeriod.PerformClick());
            AlertDialog states = null;
            WaitUntil(() => (states = AndroidHost.Dialogs.FirstOrDefault(d => d.Items?.Contains("Break") == true)) != null, "no list of driving states");
            // The item is clicked by its index in the dialog's own list, so the test doesn't
            // depend on where Break sits.
            states.ClickItem(states.Items.ToList().IndexOf("Break"));

            WaitUntil(() => AndroidHost.OptionsMenu.FindItem(Resource.Id.Menu_DrivingPeriod).ActionView.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Label).Text == "Break", "the action bar does not show Break");
            MessagesTests.Refresh();
            Received<DrivingPeriodDto>(server, Routes.SendDrivingPeriod, p => p.Status == DrivingState.Break);
        }
    }
}
