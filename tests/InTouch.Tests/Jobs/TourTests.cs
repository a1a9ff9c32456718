/*
 * Drives the running app through its pages against a local server host, using the shared Ui
 * helpers. It logs in on vehicle T2 as driver D200 and takes two tours through reject, accept,
 * start, stop reordering, hiding finished stops, reset, re-accept and end. Each step waits on the
 * shown page or on view model state before the next one. The test ends by reading the server's
 * recorded requests under a lock on its state.
 */
using System.Collections.Generic;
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
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class TourTests
    {
        // T2's tours are to be accepted. The tour list shows the server's tours; one is rejected, the other accepted,
        // started, its stops reordered and its finished stop hidden, reset (the server opens its stops again and wants
        // it accepted anew) and ended. Rejected and ended tours leave the list; the server has each status.
        [Fact]
        public void ToursAreRejectedAcceptedStartedResetAndEnded()
        {
            // Port 0 lets the system pick a free port, and the app is started against the address
            // in server.Url.
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogIn("T2", "D200", "2222");

            // The wait holds until tour 900601 is still listed and the "Hamburg - Kiel" label is
            // gone, which ties that label to the rejected tour.
            var tour = Open(602);
            Tap(tour, Strings.StationList_RejectButton);
            Answer(Strings.Dialog_DeclineTourMessage_Caption, true);
            WaitFor<ToursListPage>(page => Shows(page, "Tour 900601") && !Shows(page, "Hamburg - Kiel"));

            tour = Open(601);
            // This view model instance is kept, and later waits read its flags even on TourPage
            // objects fetched afterwards.
            var details = (ITourDetailsViewModel)tour.BindingContext;
            Tap(tour, Strings.StationList_AcceptButton);
            // Accepting makes the start button visible; StartTour fills the checklist and returns
            // the page once the start button is hidden again.
            tour = StartTour(WaitFor<TourPage>(page => details.IsTourStartVisible));

            ToolbarItem(tour, i => i.Command == details.EditingCommand);
            // Moving row 1 to row 2 swaps the second and third stops, so 6011, 6012, 6013 becomes
            // 6011, 6013, 6012, as the assertion below checks; the ListView is found on the UI
            // thread.
            Drag(AndroidHost.Invoke(() => Descendants(tour).OfType<ListView>().First()), 1, 2);
            ToolbarItem(tour, i => i.Command == details.ConfirmEditCommand);
            Assert.Equal(new[] { 6011, 6013, 6012 }, Stops(tour));
            ToolbarItem(tour, i => i.Command == details.ToggleFinishedStationsCommand);
            // The toggle opens an action sheet with an empty title, and choosing the open-stations
            // entry hides 6011, leaving only 6013 and 6012.
            Choose(string.Empty, Strings.Functions_Show_Open_Stations);
            RunningApp.WaitUntil(() => Stops(tour).SequenceEqual(new[] { 6013, 6012 }), "the finished stop is shown");

            Tap(tour, Strings.StationList_ResetButton);
            Answer(Strings.Dialog_ResetTourMessage_Caption, true);
            // Reset brings 6011 back, and the three stops keep the reordered sequence rather than
            // the first one.
            RunningApp.WaitUntil(() => Stops(tour).SequenceEqual(new[] { 6011, 6013, 6012 }), "the reset stop is not open");
            RunningApp.WaitUntil(() => details.IsRejectAcceptVisible, "the reset tour is not offered again", 150); // with the server's next download
            // A WaitFor check that is always true takes whichever TourPage is current, instead of
            // the page held in tour.
            Tap(WaitFor<TourPage>(page => true), Strings.StationList_AcceptButton);
            // The end button is tapped on the page that StartTour returns, and the alert answered
            // next is the one for an incomplete tour.
            Tap(StartTour(WaitFor<TourPage>(page => details.IsTourStartVisible)), Strings.StationList_EndTourButton);
            Answer(Strings.Dialog_FinishIncompleteTourMessage_Caption, true);
            WaitFor<ToursListPage>(page => !Shows(page, "Tour 900601"));

            Received<TourStatusDto>(server, Routes.SendTourStatus, s => s.TourId == 601 && s.Status == TourStatus.Finished);
            // The reset is sent as a generic StatusDto whose JSON carries the tour id, so the
            // check matches the substring "\"TourId\":601".
            Received<StatusDto>(server, Routes.SendStatus, s => s.Type == "TourResetStatus" && s.StatusJson.Contains("\"TourId\":601"));
            lock (server.State)
            {
                // Only these four lifecycle statuses are kept, so any other TourStatus values the
                // app sends are ignored.
                var steps = new[] { TourStatus.Declined, TourStatus.Accepted, TourStatus.Active, TourStatus.Finished };
                var sent = server.State.Received.Select(r => r.Body).OfType<TourStatusDto>().Where(s => steps.Contains(s.Status)).ToList();
                Assert.Equal(new[] { TourStatus.Declined }, sent.Where(s => s.TourId == 602).Select(s => s.Status));
                // Distinct keeps first-seen order: for 601 the sequence Accepted, Active,
                // Accepted, Active, Finished reduces to Accepted, Active, Finished, and a Declined
                // for 601 would fail the check.
                Assert.Equal(steps.Skip(1), sent.Where(s => s.TourId == 601).Select(s => s.Status).Distinct());
            }
        }

        /// <summary>
        /// Waits for a TourPage whose first stop belongs to the chosen tour, so a page for another
        /// tour that is still current is not returned; a page with no stops never matches.
        /// </summary>
        private static TourPage Open(int tour)
        {
            Select<IToursListElementViewModel>(WaitFor<ToursListPage>(page => true), t => t.Tour.Id == tour);
            return WaitFor<TourPage>(page => (page.BindingContext as ITourDetailsViewModel)?.Stops.FirstOrDefault()?.Stop.Tour.Id == tour);
        }

        /// <summary>
        /// Reads on the UI thread and copies the stop ids into a list, so callers compare a
        /// snapshot taken in shown order.
        /// </summary>
        private static List<int> Stops(TourPage tour) => AndroidHost.Invoke(() => ((ITourDetailsViewModel)tour.BindingContext).Stops.Select(s => s.Stop.Id).ToList());
    }
}
