/*
 * Checks that the app sends its push token, sends it again when it changes, and synchronises on a
 * push. The server is started with a one-minute transport timer, so a message that arrives within
 * the 20-second wait can only have been brought by the push. The token is compared with the active
 * session's, to show the server kept the latest one.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Xunit;

namespace M4A.Tests.App
{
    using static RunningM4AApp;
    using static SynchronisationTests;

    public class PushTests
    {
        // The push token of the session's Firebase registration goes to the server, and again when Firebase renews it;
        // dispatch's push (Type Update) makes the app download at once, long before its timer (here one minute).
        [Fact]
        public void The_push_token_is_sent_when_it_changes_and_a_push_brings_the_servers_change_at_once()
        {
            // The anonymous object sets the server's configuration for this run; here it is the
            // one-minute timer.
            using var server = StartServer(new { DataTransportTimeSpan = "00:01:00" });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            // The first pass is awaited so that the session exists before token traffic is
            // inspected.
            Notification(MessageNotification, n => true, "the first pass did not come");
            WaitUntil(() => AllReceived<PushNotificationTokenDto>(server, Routes.SendPushNotificationToken).Any(t => t.Token != null), "the token was not sent", 30);
            var first = AllReceived<PushNotificationTokenDto>(server, Routes.SendPushNotificationToken).Last().Token;

            FirebaseMessaging.RenewToken();
            // Last() is compared with the earlier token, so the new token must have arrived after
            // the renewal.
            WaitUntil(() => AllReceived<PushNotificationTokenDto>(server, Routes.SendPushNotificationToken).Last().Token != first, "the new token was not sent");
            lock (server.State)
                Assert.Equal(AllReceived<PushNotificationTokenDto>(server, Routes.SendPushNotificationToken).Last().Token, server.State.Sessions.Values.Single(s => s.Active).Token);

            DispatchWrites(server, "Load two more pallets in Leipzig.");
            // "Update" is the push type that makes the app download at once.
            FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { ["Type"] = "Update" });
            Notification(MessageNotification, n => n.ContentText == "Load two more pallets in Leipzig.", "the push did not bring the message", 20);
        }
    }
}
