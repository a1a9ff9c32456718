/*
 * Checks the options screen: it shows the driver and vehicle of the logged-on user, starts with
 * the day theme and both toggles off, and keeps changed values when reopened. The test then puts
 * the defaults back and checks that the theme changes left no repeated item ids in the grid menu's
 * options menu.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using InTouchServer;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class SettingsTests
    {
        [Fact]
        public void The_settings_show_the_servers_driver_and_vehicle_and_keep_what_the_user_changes()
        {
            // This server starts without any company configuration override, unlike the tests that
            // use StartServer.
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();

            Tap(Resource.Id.GridMenu_Settings);
            WaitFor<OptionsActivity>();
            // WaitUntil reads the label again on each poll, so it may be filled after the screen
            // is shown. The other values are then read once.
            WaitUntil(() => View<TextView>(Resource.Id.Options_labelDriver).Text == "Anna Berger", "the driver was not shown");
            Assert.Equal("B-IT 101", View<TextView>(Resource.Id.Options_labelVehicle).Text);
            Assert.Equal(Resource.Id.Options_Day, View<RadioGroup>(Resource.Id.Options_ThemeSelection).CheckedRadioButtonId);
            var carMode = View<ToggleButton>(Resource.Id.Options_ForceCarMode);
            var cameraMode = View<ToggleButton>(Resource.Id.Options_CameraMode);
            Assert.False(carMode.Checked);
            Assert.False(cameraMode.Checked);

            // Each change is made on the main loop. Back leaves the screen, and reopening it below
            // shows whether the values were kept.
            AndroidHost.Invoke(() => cameraMode.Toggle());
            AndroidHost.Invoke(() => carMode.Toggle());
            var theme = View<RadioGroup>(Resource.Id.Options_ThemeSelection);
            AndroidHost.Invoke(() => theme.Check(Resource.Id.Options_Night));
            AndroidHost.PressBack();
            WaitFor<GridMenuActivity>();

            Tap(Resource.Id.GridMenu_Settings);
            WaitFor<OptionsActivity>();
            // The views are fetched again from the reopened screen instead of reusing those of the
            // first one.
            theme = View<RadioGroup>(Resource.Id.Options_ThemeSelection);
            carMode = View<ToggleButton>(Resource.Id.Options_ForceCarMode);
            cameraMode = View<ToggleButton>(Resource.Id.Options_CameraMode);
            Assert.Equal(Resource.Id.Options_Night, theme.CheckedRadioButtonId);
            Assert.True(carMode.Checked);
            Assert.True(cameraMode.Checked);

            // The settings outlive the app's start (its PreferenceManager is made once a process): set back for the next test.
            AndroidHost.Invoke(() => carMode.Toggle());
            AndroidHost.Invoke(() => cameraMode.Toggle());
            AndroidHost.Invoke(() => theme.Check(Resource.Id.Options_Day));

            // Each theme change made the screens anew: the grid menu's options menu holds its items once.
            AndroidHost.PressBack();
            WaitFor<GridMenuActivity>();
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_Refresh) != null, "the grid menu has no options menu");
            var items = AndroidHost.OptionsMenu.Items.Select(i => i.ItemId).ToList();
            // Comparing the ids with their distinct sequence fails if any id appears twice. For
            // example, ids 1,2,2 give 1,2, and the two sequences differ.
            Assert.Equal(items.Distinct(), items);
        }
    }
}
