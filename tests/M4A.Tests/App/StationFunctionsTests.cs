/*
 * Opens the first station of a started tour and drives functions from its Functions list or its
 * status buttons: a weight return, problem reports, a swap number asked at work start and a
 * loading unit exchange. Each test sets company configuration values on the server and acts in the
 * app. It then waits until a station status with the expected status and details reaches the
 * server, and checks the server's stored tour or the received payload.
 */
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Widget;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;
    using static StationsTests;
    using static ToursTests;

    public class StationFunctionsTests
    {
        /// <summary>The station's Functions button, then the item of the functions list with the text.</summary>
        private static void Function(int textId)
        {
            Tap(Resource.Id.StationDetail_Functions);
            var functions = Dialog(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.StationDetail_Functions)));
            // Unlike the report tests' helper, the item text comes from a string resource id and
            // is resolved on the main loop, so it matches the app's current language.
            var text = AndroidHost.Invoke(() => Application.Context.GetString(textId));
            functions.ClickItem(functions.Items.ToList().IndexOf(text));
        }

        [Fact]
        public void A_weight_entered_from_the_functions_is_returned()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0, ReturnOfWeightSetManual = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            Function(Resource.String.Functions_Weight);
            WaitFor<WeightReturnActivity>();
            Assert.Equal("1200", View<EditText>(Resource.Id.WeightReturn_editValue).Text); // the station's weight
            Type(Resource.Id.WeightReturn_editValue, "1250");
            Tap(Resource.Id.WeightReturn_OK);
            // The weight arrives as a Weight status of the station, with the entered value as its
            // DetailXml.
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Weight && r.DetailXml == "1250"), "the weight did not reach the server");
            var station = ServerTour(server, 501).Stations.First();
            // One tuple assertion checks status and weight together, so a failure shows both.
            Assert.Equal((StationStatus.Unknown, 1250), (station.Status, station.Weight)); // the weight is no step of the station
        }

        [Fact]
        public void A_problem_reported_from_the_functions_is_picked_and_a_later_stop_takes_one_after_the_departure()
        {
            // Problems need the free status order (StrictStatusOrder is the app's "not strict").
            using var server = StartServer(new { TourStartChecklistNumber = 0, StrictStatusOrder = true, AllowToSelectMessagesForProblems = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            Function(Resource.String.Functions_Problem);
            // The problems are offered as a context menu. Item 2 is the one the server receives as
            // "Recipient absent".
            WaitUntil(() => AndroidHost.ResumedActivity.OpenedContextMenu != null, "the problems were not offered");
            AndroidHost.Invoke(() => AndroidHost.ResumedActivity.SelectContextMenuItem(2));
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.NotServed && r.DetailXml == "Recipient absent"), "the problem did not reach the server");

            // Departed, the warehouse leaves the list; Leipzig, after the rest area, takes a problem too.
            Touch(Resource.Id.StationDetail_Departure);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Departed), "the departure did not reach the server");
            AndroidHost.PressBack();
            var list = View<ListView>(Resource.Id.StationList_ListView);
            // CheckStation picks its row by position, so the list must have changed before it is
            // called.
            WaitUntil(() => Row(list, 1) == "Saxon Retail Leipzig", "the departed station stayed in the list");
            CheckStation(1);
            Tap(Resource.Id.StationDetail_Problem);
            WaitUntil(() => AndroidHost.ResumedActivity.OpenedContextMenu != null, "the problems were not offered at Leipzig");
            // Here item 1 is chosen, and it arrives as "Goods damaged" for station 5013.
            AndroidHost.Invoke(() => AndroidHost.ResumedActivity.SelectContextMenuItem(1));
            WaitForServer(server, s => Received(s, 5013).Any(r => r.Status == StationStatus.NotServed && r.DetailXml == "Goods damaged"), "the problem at Leipzig did not reach the server");
        }

        [Fact]
        public void A_swap_number_asked_at_the_work_start_goes_with_it()
        {
            // With these form settings, the work start asks for a value titled "Seal number", and
            // that value returns in the status as Wab1, as the asserts below check.
            using var server = StartServer(new { TourStartChecklistNumber = 0, FormWriteBackCarLoField1 = 1, FormNameOnDeviceField1 = "Seal number", FormLoadingAction = "WorkStart" });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            // The arrival is sent and confirmed on the server before the work start is touched.
            Touch(Resource.Id.StationDetail_Arrival);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Arrived), "the arrival did not reach the server");
            Touch(Resource.Id.StationDetail_WorkStarted);
            WaitFor<SwapNumberActivity>();
            Assert.Equal("Seal number", View<TextView>(Resource.Id.SwapNumber1_Title).Text);
            Type(Resource.Id.SwapNumber1_editValue, "S-17");
            Tap(Resource.Id.SwapNumber_OK);
            // The status and the entered value must arrive in the same call.
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.WorkStarted && r.Wab1 == "S-17"), "the swap number did not reach the server");
        }

        [Fact]
        public void Loading_units_given_and_taken_are_exchanged_from_the_functions()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0 });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            Function(Resource.String.Functions_LoadingUnits);
            WaitFor<LoadingUnitsActivity>();
            var list = View<ListView>(Resource.Id.LoadingUnits_ItemsList);
            // Count includes the header views, so the header count plus one means exactly one unit
            // row.
            WaitUntil(() => list.Count == list.HeaderViewsCount + 1, "the station's loading unit was not listed");
            // GetChildAt counts the visible children with the headers first, so this index is the
            // unit's row.
            var row = AndroidHost.Invoke(() => list.GetChildAt(list.HeaderViewsCount));
            // Both pickers are set in one main-loop call before OK reads them.
            AndroidHost.Invoke(() =>
            {
                row.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Given).Value = 1;
                row.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Taken).Value = 2;
            });
            Tap(Resource.Id.LoadingUnits_OK);

            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.LoadingUnitsExchange), "the exchange did not reach the server");
            string exchange;
            // The server state is locked while its received calls are read, as in the other
            // lookups of it.
            lock (server.State)
                exchange = Received(server.State, 5011).Single(r => r.Status == StationStatus.LoadingUnitsExchange).LoadingUnitsExchange;
            // The exchange is a JSON array; Single requires exactly one unit in it.
            var unit = JsonDocument.Parse(exchange).RootElement.EnumerateArray().Single();
            Assert.Equal(("EUR", 1, 2), (unit.GetProperty("LoadingUnitMatchcode").GetString(), unit.GetProperty("Given").GetInt32(), unit.GetProperty("Taken").GetInt32()));
        }
    }
}
