/*
 * End-to-end tests of the messages screen against an in-process server. One test checks that the
 * seed's single message for the vehicle is listed, and that a refresh confirms it on the server.
 * The other sends a typed message and a template and expects both on the server and in the list.
 * Refresh is also used by other test files to make the app synchronise at once.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class MessagesTests
    {
        /// <summary>The user taps Refresh in the action bar: the app synchronises now.</summary>
        internal static void Refresh()
        {
            // The Refresh item is absent or hidden until the action bar is built, so selecting it
            // earlier would do nothing.
            WaitUntil(() => AndroidHost.OptionsMenu?.FindItem(Resource.Id.Menu_Refresh)?.IsVisible == true, "the action bar shows no Refresh");
            AndroidHost.SelectOptionsItem(Resource.Id.Menu_Refresh);
        }

        /// <summary>The text of the message list's row of the position, as the list shows it.</summary>
        private static string Row(ListView list, int position) => AndroidHost.Invoke(() =>
            list.Adapter.GetView(position, null, list).FindViewById<TextView>(Resource.Id.MessageListitem_Text).Text);

        [Fact]
        public void The_vehicles_messages_are_listed_and_the_one_to_confirm_is_confirmed()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            Guid toConfirm;
            // The Guid is taken from the server's seed before log-on, and it must belong to the
            // only message of T1 that needs confirming.
            lock (server.State)
                toConfirm = server.State.Companies.Single(c => c.CompanyId == 4711).Vehicles.Single(v => v.Login == "T1").Messages.Single(m => m.NeedsConfirmation).Guid;
            LogOnTests.LogOn();

            Tap(Resource.Id.GridMenu_Messages);
            WaitFor<MessageActivity>();
            var list = View<ListView>(Resource.Id.Message_listView);
            WaitUntil(() => list.Count == 1, "the vehicle's message was not listed");
            Assert.Equal("Please call dispatch before unloading in Leipzig.", Row(list, 0));
            // Opening the list marks the message as confirmed in the app, and the refresh sends
            // that status.
            Refresh();
            Received<MessageStatusDto>(server, Routes.SendMessageStatus, s => s.Guid == toConfirm && s.Confirmed);
        }

        [Fact]
        public void A_typed_message_and_a_template_are_sent_to_the_server()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            Tap(Resource.Id.GridMenu_Messages);
            WaitFor<MessageActivity>();

            Type(Resource.Id.Message_EditView, "Arriving at 10:30");
            Tap(Resource.Id.Message_Send);
            Refresh();
            Received<MessageDto>(server, Routes.SendMessage, m => m.Text == "Arriving at 10:30");

            Tap(Resource.Id.Message_TemplateButton);
            PopupMenu templates = null;
            WaitUntil(() => (templates = AndroidHost.ResumedActivity.Popups.OfType<PopupMenu>().LastOrDefault(p => p.IsShowing)) != null, "the templates were not shown");
            // The item is clicked by the id of the menu item titled "Delayed by traffic", which
            // fills the edit field rather than sending.
            AndroidHost.Invoke(() => templates.Click(((Android.Views.Menu)templates.Menu).Items.Single(i => i.Title == "Delayed by traffic").ItemId));
            Assert.Equal("Delayed by traffic", View<EditText>(Resource.Id.Message_EditView).Text);
            Tap(Resource.Id.Message_Send);
            Refresh();
            Received<MessageDto>(server, Routes.SendMessage, m => m.Text == "Delayed by traffic");
            var list = View<ListView>(Resource.Id.Message_listView);
            // Three rows: the received message and the two sent here.
            WaitUntil(() => list.Count == 3, "the sent messages were not listed");
        }
    }
}
