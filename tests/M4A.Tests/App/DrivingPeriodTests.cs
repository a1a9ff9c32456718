using Android.App;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Presentation.M4A.ActionProviders;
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

            DrivingPeriodActionProvider drivingPeriod = null;
            WaitUntil(() => (drivingPeriod = AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_DrivingPeriod)?.ActionProvider as DrivingPeriodActionProvider) != null, "the action bar shows no driving period");
            AndroidHost.Invoke(() => drivingPeriod.SelectDrivingState(DrivingState.Break));
            MessagesTests.Refresh();
            Received<DrivingPeriodDto>(server, Routes.SendDrivingPeriod, p => p.Status == DrivingState.Break);
        }
    }
}
