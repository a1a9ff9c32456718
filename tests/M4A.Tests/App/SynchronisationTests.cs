using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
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

    public class SynchronisationTests
    {
        /// <summary>The service's notification of the messages to confirm (InTouchNotifyInteraction).</summary>
        internal const int MessageNotification = 14;

        /// <summary>What the app sent on the route, as the server replacement received it.</summary>
        internal static List<T> AllReceived<T>(InTouchServerHost server, string route)
        {
            lock (server.State)
                return server.State.Received.Where(r => r.Route == route).Select(r => (T)r.Body).ToList();
        }

        /// <summary>A dispatcher's message to T1 that needs the driver's confirmation.</summary>
        internal static Guid DispatchWrites(InTouchServerHost server, string text)
        {
            lock (server.State)
                return server.State.SendToVehicle(4711, "T1", text, true).Guid;
        }

        internal static Notification Notification(int id, Func<Notification, bool> shown, string what, int seconds = 30)
        {
            Notification notification = null;
            WaitUntil(() => AndroidHost.Notifications.TryGetValue(id, out notification) && shown(notification), what, seconds);
            return notification;
        }

        // The pass on the alarm (the seed's 15 s) brings dispatch's new message, which the service notifies; the
        // driver's tap on it confirms it, and the next pass sends the confirmation.
        [Fact]
        public void A_change_at_the_server_comes_with_the_next_pass_and_the_drivers_confirmation_goes_back()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Notification(MessageNotification, n => n.ContentText == "Please call dispatch before unloading in Leipzig.", "the seed's message was not notified");

            var guid = DispatchWrites(server, "Unloading in Dresden moved to 16:00.");
            var notification = Notification(MessageNotification, n => n.ContentText == "Unloading in Dresden moved to 16:00.", "the new message was not notified");
            AndroidHost.Invoke(() => notification.ContentIntent.Send());

            WaitUntil(() => AllReceived<MessageStatusDto>(server, Routes.SendMessageStatus).Any(m => m.Guid == guid && m.Confirmed && m.Status == MessageStatus.Read), "the confirmation was not sent", 30);
            WaitUntil(() => !AndroidHost.Notifications.ContainsKey(MessageNotification), "the notification stays", 30);
        }

        // A tour that dispatch wants confirmed is notified with the first pass; the driver's tap confirms it at the server.
        [Fact]
        public void A_tour_to_confirm_is_notified_and_the_drivers_tap_confirms_it()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                server.State.Companies[0].Vehicles.Single(v => v.Login == "T1").Tours.Single().NeedsConfirmation = true;
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();

            var notification = Notification(TourNotification, n => n.ContentText == "Berlin - Leipzig - Dresden", "the tour was not notified");
            AndroidHost.Invoke(() => notification.ContentIntent.Send());

            WaitUntil(() => AllReceived<TourStatusDto>(server, Routes.SendTourStatus).Any(t => t.TourId == 501 && t.Confirmed), "the confirmation was not sent", 30);
            WaitUntil(() => !AndroidHost.Notifications.ContainsKey(TourNotification), "the notification stays", 30);
        }

        // With the server out of reach the pass on the alarm fails (the service, the action bar and a checklist's GPS and
        // connection menu tell it) and what the driver confirms is kept; when the server is back, the driver's refresh
        // sends it.
        [Fact]
        public void What_is_confirmed_while_the_server_is_out_of_reach_is_sent_when_it_is_back()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            var notification = Notification(MessageNotification, n => true, "the seed's message was not notified");

            server.Suspend();
            var problem = AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.ConnectionProblem_Title));
            Notification(ConnectionNotification, n => n.ContentTitle == problem, "the failed pass was not told", 40);
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_ConnectionGpsProblem)?.IsVisible == true, "the action bar does not show the connection problem");

            // A checklist's action bar (the GPS and connection menu) tells it too, and its item opens the settings.
            Tap(Resource.Id.GridMenu_Checklist);
            var checklists = View<ListView>(Android.Resource.Id.List);
            WaitUntil(() => checklists.Count > 0, "the general checklists were not listed");
            AndroidHost.Invoke(() => checklists.PerformItemClick(0));
            WaitFor<ChecklistActivity>();
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_ConnectionGpsProblem)?.IsVisible == true, "the checklist's action bar does not show the connection problem");
            AndroidHost.SelectOptionsItem(Resource.Id.Menu_ConnectionGpsProblem);
            WaitFor<OptionsActivity>();

            AndroidHost.Invoke(() => notification.ContentIntent.Send());

            server.Resume();
            Assert.True(AndroidHost.SelectOptionsItem(Resource.Id.Menu_Refresh));
            WaitUntil(() => AllReceived<MessageStatusDto>(server, Routes.SendMessageStatus).Any(m => m.Confirmed), "the confirmation was not sent", 30);
            WaitUntil(() => !AndroidHost.Notifications.ContainsKey(ConnectionNotification), "the connection problem stays");
        }

        /// <summary>The service's notification of the tours to confirm (InTouchNotifyInteraction).</summary>
        internal const int TourNotification = 13;

        /// <summary>The service's notification of a failed pass.</summary>
        internal const int ConnectionNotification = 10;
    }
}
