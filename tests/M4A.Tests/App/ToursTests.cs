/*
 * Drives the running app's tour and station screens against a local server host and checks what
 * arrives at the server. Each test starts a server, logs on, then acts through taps, dialogs and
 * drag gestures sent to the UI thread. It waits either on views or, through WaitForServer, on the
 * server's state, which is read under the lock on server.State. The helpers chain together:
 * OpenTour leads to the stations screen, MoveToTop reorders stations there, and Row reads the
 * resulting order back.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using InTouchServer;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class ToursTests
    {
        /// <summary>
        /// Single throws if no tour, or more than one across all vehicles of the first company, has
        /// the id.
        /// </summary>
        internal static ITour ServerTour(InTouchServerHost server, int id)
        {
            // Monitor locks are re-entrant, so this also works inside WaitForServer's done
            // predicate, which already holds the same lock.
            lock (server.State)
                return server.State.Companies[0].Vehicles.SelectMany(v => v.Tours).Single(t => t.Id == id);
        }

        /// <summary>(Grid menu → Tours →) the tour at the position of the list.</summary>
        internal static StationsActivity OpenTour(int position)
        {
            // After PressBack from the stations screen the tour list is already resumed, so a
            // second OpenTour does not tap the grid menu again.
            if (!(AndroidHost.ResumedActivity is TourActivity))
                Tap(Resource.Id.GridMenu_Tours);
            var list = View<ListView>(Android.Resource.Id.List);
            // A null adapter makes the lifted comparison false, so this keeps waiting; position 1
            // needs at least two rows.
            WaitUntil(() => list.Adapter?.Count > position, "the tour list was not filled");
            AndroidHost.Invoke(() => list.PerformItemClick(position));
            return WaitFor<StationsActivity>();
        }

        /// <summary>
        /// Waits until the server's state shows what the app sent; meanwhile the app's synchronization is triggered
        /// (as a push does), so the status goes out without waiting for the next period.
        /// </summary>
        internal static void WaitForServer(InTouchServerHost server, Func<ServerState, bool> done, string what)
        {
            // The app's own communication service, taken from its container, so the triggered
            // synchronization is the one the app runs.
            var communication = M4AStart.M4AStart.GetAppService<IInternetCommunication>();
            // Sixty seconds from the first call, checked once per 50 ms round below.
            var end = DateTime.UtcNow.AddSeconds(60);
            for (int i = 0; ; i++)
            {
                lock (server.State)
                {
                    if (done(server.State))
                        return;
                }

                // A crash in the app ends the wait early, with the crash as the inner exception.
                if (DateTime.UtcNow > end || AndroidHost.Crash != null)
                    throw new TimeoutException(what, AndroidHost.Crash);
                // With i at 0, 20, 40, … and 50 ms sleeps, a synchronization is triggered at once
                // and then about every second.
                if (i % 20 == 0)
                    communication.TriggerDataSynchronization();
                Thread.Sleep(50);
            }
        }

        /// <summary>A dispatcher's message to T1, waited for until the app has downloaded it: a download after what came before.</summary>
        internal static void NextDownload(InTouchServerHost server)
        {
            // The message goes to vehicle 4711, T1, and needs the driver's confirmation.
            var message = SynchronisationTests.DispatchWrites(server, "Call the office");
            var communication = M4AStart.M4AStart.GetAppService<IInternetCommunication>();
            // A null session gives null, which is not true, so the wait goes on until the
            // message's Guid appears among the vehicle's messages.
            WaitUntil(() => communication.GetVehicleSession()?.Vehicle.Messages.Any(m => m.Guid == message) == true, "the message was not downloaded");
        }

        /// <summary>
        /// T1 has exactly one tour, 501; its number and first station are compared with the
        /// server's own tour.
        /// </summary>
        [Fact]
        public void The_tour_list_shows_the_vehicles_tours_and_a_tapped_tour_its_stations()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Tap(Resource.Id.GridMenu_Tours);

            var list = View<ListView>(Android.Resource.Id.List);
            WaitUntil(() => list.Adapter?.Count == 1, "the tour list was not filled");
            var tour = ServerTour(server, 501);
            // Row 0 of the list shows the tour number as the text of the server's CarloTourNr.
            Assert.Equal(tour.CarloTourNr.ToString(), AndroidHost.Invoke(() => list.GetChildAt(0).FindViewById<TextView>(Resource.Id.TourListitem_TourNo).Text));

            AndroidHost.Invoke(() => list.PerformItemClick(0));
            WaitFor<StationsActivity>();
            var stationList = View<ListView>(Resource.Id.StationList_ListView);
            // The list holds two more rows than the tour has stations, so 3 stations give 5 rows.
            WaitUntil(() => stationList.Count == tour.Stations.Count() + 2, "the tour's stations were not listed");
            // The first station's caption is in child 1, one row after the start of the list.
            Assert.Equal(tour.Stations.First().Caption, AndroidHost.Invoke(() => stationList.GetChildAt(1).FindViewById<TextView>(Resource.Id.StationItem_HeaderLabel).Text));
        }

        /// <summary>
        /// T2's tours 601 and 602 sit at list positions 0 and 1; the first is accepted and the
        /// second rejected.
        /// </summary>
        [Fact]
        public void A_tour_to_accept_is_accepted_or_after_its_question_rejected()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            // The vehicle, its PIN and the driver are passed as separate values.
            LogOnTests.LogOn("T2", "2222", "D200"); // T2's configuration forces the acceptance of tours

            OpenTour(0);
            Tap(Resource.Id.StationList_AcceptButton);
            WaitForServer(server, s => ServerTour(server, 601).Status == TourStatus.Accepted, "the acceptance did not reach the server");
            // Returning to the tour list lets OpenTour(1) open the next tour without the grid
            // menu.
            AndroidHost.PressBack();

            OpenTour(1);
            Tap(Resource.Id.StationList_RejectButton);
            // The confirmation dialog is found by its message text, read from the resources on the
            // UI thread; the positive button confirms the rejection.
            Dialog(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.Dialog_DeclineTourMessage_Text))).Click(Android.Content.DialogButtonType.Positive);
            // After the rejection the app goes back to the tour list.
            WaitFor<TourActivity>();
            WaitForServer(server, s => ServerTour(server, 602).Status == TourStatus.Declined, "the rejection did not reach the server");
        }

        [Fact]
        public void A_tour_is_started_and_after_its_question_ended()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0 }); // no checklist before the start
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Tap(Resource.Id.GridMenu_Tours);
            var list = View<ListView>(Android.Resource.Id.List);
            // Reads the status text of row 0 on the UI thread, or null while the list is empty.
            Func<string> status = () => AndroidHost.Invoke(() => list.Adapter.Count == 0 ? null : list.GetChildAt(0).FindViewById<TextView>(Resource.Id.TourListitem_TourStatus).Text);
            // A new tour first shows the resource's "unread" text.
            WaitUntil(() => status() == AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.TourListItem_Unread)), "the new tour was not shown unread");

            OpenTour(0);
            Tap(Resource.Id.StationList_StartTourButton);
            WaitForServer(server, s => ServerTour(server, 501).Status == TourStatus.Started, "the start did not reach the server");
            Tap(Resource.Id.StationList_EndTourButton);
            Dialog(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.Dialog_FinishTourMessage_Text))).Click(Android.Content.DialogButtonType.Positive);
            WaitFor<TourActivity>();
            WaitForServer(server, s => ServerTour(server, 501).Status == TourStatus.Finished, "the end did not reach the server");
            // Once the tour is ended, the row's status text is empty.
            WaitUntil(() => status() == string.Empty, "the ended tour's row kept its first status");
        }

        /// <summary>Edit in the station list's menu, the station at the position dragged at its handle onto the first row, and Accept.</summary>
        internal static DraggableListView MoveToTop(int position)
        {
            // The Edit item has to be visible before it is selected.
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_Edit)?.IsVisible == true, "the order could not be edited");
            AndroidHost.SelectOptionsItem(Resource.Id.Menu_Edit);
            var list = View<DraggableListView>(Resource.Id.StationList_ListView);
            AndroidHost.Invoke(() =>
            {
                // Child indexes count the header views first, so position 0 is the first station
                // row.
                var row = list.GetChildAt(list.HeaderViewsCount + position);
                var handle = row.FindViewById(Resource.Id.StationItem_DraggingButton);
                // The drag handle has to be visible once Edit is selected, or the assertion fails.
                Assert.Equal(ViewStates.Visible, handle.Visibility);
                // The touch point is the handle's top-left corner, in the list's coordinates: the
                // row's offset plus the handle's offset within the row.
                var (x, y) = (row.Left + handle.Left, row.Top + handle.Top);
                // The drop target is the top edge of the first station row.
                var target = list.GetChildAt(list.HeaderViewsCount).Top;
                // Down, Move and Up are sent in one UI-thread call, as a single drag from the
                // handle to the first row.
                list.OnTouchEvent(new MotionEvent(MotionEventActions.Down, x, y));
                list.OnTouchEvent(new MotionEvent(MotionEventActions.Move, x, target));
                list.OnTouchEvent(new MotionEvent(MotionEventActions.Up, x, target));
            });
            // Accept ends the edit; the tests then read the new order with Row.
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.MenuEdit_Accept)?.IsVisible == true, "the edit could not be accepted");
            AndroidHost.SelectOptionsItem(Resource.Id.MenuEdit_Accept);
            return list;
        }

        /// <summary>The caption of the station list's row at the position.</summary>
        internal static string Row(ListView list, int position) =>
            AndroidHost.Invoke(() => list.GetChildAt(list.HeaderViewsCount + position)?.FindViewById<TextView>(Resource.Id.StationItem_HeaderLabel).Text);

        /// <summary>
        /// The server allows reordering, and tour start needs no checklist.
        /// </summary>
        [Fact]
        public void Stations_reordered_in_the_edit_mode_are_worked_in_their_new_order()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0, StationsCanReorder = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            OpenTour(0);
            Tap(Resource.Id.StationList_StartTourButton);

            // Position 2 becomes row 0, so the later arrival goes to station 5013.
            var list = MoveToTop(2); // the third station (Leipzig, unloading)
            WaitUntil(() => Row(list, 0) == "Saxon Retail Leipzig", "the new order was not shown");

            // Leipzig is the first stop now, so its arrival is taken before the warehouse's.
            StationsTests.CheckStation(0);
            Tap(Resource.Id.StationDetail_Arrival);
            // The arrival at station 5013 shows that the reordered station was worked first.
            WaitForServer(server, s => StationsTests.Received(s, 5013).Any(r => r.Status == StationStatus.Arrived), "the arrival at the moved station did not reach the server");
        }

        /// <summary>
        /// With StrictStatusOrder, a departure removes the station from the list, and the reorder
        /// made afterwards has to survive a new download.
        /// </summary>
        [Fact]
        public void A_new_order_is_kept_once_a_departed_stop_has_left_the_list()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0, StrictStatusOrder = true, StationsCanReorder = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            StationsTests.OpenStation(server, 0);
            StationsTests.Touch(Resource.Id.StationDetail_Departure);
            // The first station, 5011, is departed before the list is used again.
            WaitForServer(server, s => StationsTests.Received(s, 5011).Any(r => r.Status == StationStatus.Departed), "the departure did not reach the server");
            AndroidHost.PressBack();
            var list = View<ListView>(Resource.Id.StationList_ListView);
            // With the departed station gone, Michendorf moves up to row 0.
            WaitUntil(() => Row(list, 0) == "Rest area Michendorf", "the departed station stayed in the list");

            // Position 2 of the shortened list is Dresden.
            MoveToTop(2); // Dresden
            WaitUntil(() => Row(list, 0) == "Saxon Retail Dresden", "the new order was not shown");
            // Forces a download after the reorder, so the assertion below sees the order after the
            // server's data came back.
            NextDownload(server);
            // Dresden moves to the top, and the former rows 0 and 1 each move down one place.
            Assert.Equal(new[] { "Saxon Retail Dresden", "Rest area Michendorf", "Saxon Retail Leipzig" }, Enumerable.Range(0, 3).Select(i => Row(list, i)));
        }
    }
}
