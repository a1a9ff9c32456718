/*
 * Shared helpers and tests for a station of a started tour. OpenStation logs on, starts the first
 * tour and opens a station's details; Touch presses the status buttons; CheckStation opens the
 * status choice from the list; and Received lists the statuses the server recorded for one
 * station. The tests send arrival, work start and end, departure, reset and problems, wait for
 * each to reach the server before the next step, and then check the server's order, the list rows
 * and navigation back.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;
    using static ToursTests;

    public class StationsTests
    {
        /// <summary>Logs on, starts the first tour (no checklist before it) and opens the station at the position.</summary>
        internal static StationDetailsActivity OpenStation(InTouchServerHost server, int position)
        {
            LogOnTests.LogOn();
            OpenTour(0);
            Tap(Resource.Id.StationList_StartTourButton);
            // The tour start is confirmed on the server before a station is opened.
            WaitForServer(server, s => ServerTour(server, 501).Status == TourStatus.Started, "the start did not reach the server");
            var list = View<ListView>(Resource.Id.StationList_ListView);
            // The clicked position skips the list's header views, so position 0 is the first
            // station row.
            AndroidHost.Invoke(() => list.PerformItemClick(list.HeaderViewsCount + position));
            // The station's city is read from the server's tour. The wait accepts only a details
            // screen whose address contains it, so details of another station do not end it.
            var caption = ServerTour(server, 501).Stations.ElementAt(position).City;
            return WaitFor<StationDetailsActivity>(a => a.FindViewById<TextView>(Resource.Id.StationDetail_Address)?.Text?.Contains(caption) == true);
        }

        /// <summary>A finger put on the button and lifted (the station's status buttons act on touch).</summary>
        internal static void Touch(int id)
        {
            // Down and Up sent through DispatchTouchEvent reach the button's touch handling, which
            // the PerformClick in Tap would bypass.
            var view = View<View>(id);
            AndroidHost.Invoke(() =>
            {
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
            });
        }

        /// <summary>The station statuses the server received for the station, in their order.</summary>
        internal static StationStatusDto[] Received(ServerState state, int station) =>
            state.Received.Where(r => r.Route == Routes.SendStationStatus).Select(r => (StationStatusDto)r.Body).Where(s => s.StationId == station).ToArray();

        [Fact]
        public void An_opened_station_takes_arrival_work_start_and_end_and_departure()
        {
            // ShowFinishedStation keeps the departed station in the list, where its status label
            // is checked at the end.
            using var server = StartServer(new { TourStartChecklistNumber = 0, ShowFinishedStation = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            // Each status is confirmed on the server before the next button is touched, so the
            // recorded order follows the app's order.
            Touch(Resource.Id.StationDetail_Arrival);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Arrived), "the arrival did not reach the server");
            Touch(Resource.Id.StationDetail_WorkStarted);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.WorkStarted), "the work start did not reach the server");
            Touch(Resource.Id.StationDetail_WorkEnded);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.WorkEnded), "the work end did not reach the server");
            Touch(Resource.Id.StationDetail_Departure);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Departed), "the departure did not reach the server");

            // The exact array under the lock also proves that no status was sent twice.
            lock (server.State)
                Assert.Equal(new[] { StationStatus.Arrived, StationStatus.WorkStarted, StationStatus.WorkEnded, StationStatus.Departed }, Received(server.State, 5011).Select(r => r.Status));
            // No dialog may have been raised during the four steps.
            Assert.Empty(AndroidHost.Dialogs);
            AndroidHost.PressBack();
            WaitFor<StationsActivity>();
            var list = View<ListView>(Resource.Id.StationList_ListView);
            var departed = AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.StationStatusView_Departed));
            // The first row after the headers must show the localized Departed text; polling
            // allows for the list refreshing after the return.
            WaitUntil(() => list.GetChildAt(list.HeaderViewsCount).FindViewById<TextView>(Resource.Id.StationItem_StatusLabel).Text == departed, "the departed station's row does not show it");
        }

        [Fact]
        public void Up_from_a_stations_details_returns_to_the_one_station_list()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0 });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            OpenStation(server, 0);

            // Up leads to the stations list, and one Back from there leads to the tour, so only
            // one station list was on the back stack.
            AndroidHost.SelectOptionsItem(Android.Resource.Id.Home);
            WaitFor<StationsActivity>();
            AndroidHost.PressBack();
            WaitFor<TourActivity>();
        }

        /// <summary>Checks the station at the position in the tour's list, which shows the status choice.</summary>
        internal static void CheckStation(int position)
        {
            var list = View<ListView>(Resource.Id.StationList_ListView);
            // The check button is looked up in the visible row at the position past the headers.
            var check = AndroidHost.Invoke(() => list.GetChildAt(list.HeaderViewsCount + position).FindViewById(Resource.Id.StationItem_CheckButton));
            AndroidHost.Invoke(() => check.PerformClick());
            // Waiting for the Arrival button makes sure the status choice is shown before the
            // caller taps a status.
            View<View>(Resource.Id.StationDetail_Arrival);
        }

        [Fact]
        public void A_station_checked_in_the_list_is_set_arrived_reset_and_reported_with_a_problem_that_outlasts_a_download()
        {
            // Reset and problems need the free status order (StrictStatusOrder is the app's "not strict"). The tour
            // order is fixed (TourOrderCanChange): a stop goes on only after a finished one or one with a problem.
            using var server = StartServer(new { TourStartChecklistNumber = 0, StrictStatusOrder = true, AllowToSelectMessagesForProblems = true });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            OpenTour(0);
            Tap(Resource.Id.StationList_StartTourButton);

            CheckStation(0);
            Tap(Resource.Id.StationDetail_Arrival);
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Arrived), "the arrival did not reach the server");
            // The choice is opened again before each status, at the same row.
            CheckStation(0);
            Tap(Resource.Id.StationDetail_Reset);
            // The reset reaches the server as an Unknown status.
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.Unknown), "the reset did not reach the server");
            CheckStation(0);
            Tap(Resource.Id.StationDetail_Problem);
            WaitUntil(() => AndroidHost.ResumedActivity.OpenedContextMenu != null, "the problems were not offered");
            // Item 1 of the problems arrives as "Goods damaged".
            AndroidHost.Invoke(() => AndroidHost.ResumedActivity.SelectContextMenuItem(1));
            WaitForServer(server, s => Received(s, 5011).Any(r => r.Status == StationStatus.NotServed && r.DetailXml == "Goods damaged"), "the problem did not reach the server");
            Assert.Equal(StationStatus.Unknown, ServerTour(server, 501).Stations.First().Status); // a problem is no step of the station

            // After a download the order rests on the server's flag.
            NextDownload(server);
            // Position 2 is station 5013, whose arrival is checked on the server by that id.
            CheckStation(2);
            Tap(Resource.Id.StationDetail_Arrival);
            WaitForServer(server, s => Received(s, 5013).Any(r => r.Status == StationStatus.Arrived), "Leipzig's arrival did not reach the server");
            var list = View<ListView>(Resource.Id.StationList_ListView);
            // The first row's problem mark must still be visible after the download; the wait
            // polls until the list shows it.
            WaitUntil(() => list.GetChildAt(list.HeaderViewsCount).FindViewById(Resource.Id.StationItem_WasProblem).Visibility == ViewStates.Visible, "the problem's mark has gone");
        }
    }
}
