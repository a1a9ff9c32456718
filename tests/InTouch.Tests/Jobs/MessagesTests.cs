/*
 * A single test covers both directions of messaging on the messages tab. The driver sends three
 * messages: a text, a photo with a caption, and a held voice recording. A dispatcher message is
 * added straight into the server's state and then acknowledged from its notification. Afterwards
 * the server's records are checked for each message, its file, the confirmation, and the read
 * status of the seeded message.
 */
using System;
using System.Linq;
using Android.App;
using InTouchServer;
using MessageStatus = Pelbevio.InTouch.InTouchService.Contracts.MessageStatus;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Customs;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static InTouch.Tests.Start.Ui;

    public class MessagesTests
    {
        // On the messages tab the driver sees the dispatcher's message, writes a text, sends a photo from the camera and
        // holds the microphone for a voice message; a message the dispatcher writes meanwhile arrives as a notification
        // and, tapped, is acknowledged. The server receives the three messages, their files and the acknowledgement; the
        // message read on the tab stays read through the downloads since (it is not marked arrived again).
        [Fact]
        public void DriverSendsTextPhotoAndVoiceAndAcknowledgesTheDispatchersMessage()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            Tab(Strings.Menu_Messages);
            // The wait needs the seeded dispatcher message to be shown, which shows the tab has
            // loaded.
            var messages = WaitFor<MessagesPage>(p => Shown(p).Any(m => m.Text.StartsWith("Please call dispatch")));
            IMessage dispatched;
            // server.State is locked around each use here, both when a message is added and when
            // the state is read at the end.
            lock (server.State)
                dispatched = server.State.SendToVehicle(4711, "T1", "Unload at ramp 2", true);

            Write(messages, "On my way");
            TapIcon(messages, "SendMessageCommand");

            Photograph(640, 480, canvas => canvas.DrawCircle(320, 240, 100, new SKPaint { Color = SKColors.OrangeRed }));
            TapIcon(messages, "SelectAttachmentCommand");
            Choose(Strings.MessageList_ActionSheetTitleAttachment, Strings.MessageList_ActionSheetItemCamera);
            // The photo has to appear as one thumb before the caption is written, so that it is
            // sent with "Damaged pallet".
            WaitFor<MessagesPage>(p => Descendants(p).OfType<ThumbGallery>().Single().Thumbs?.Cast<object>().Count() == 1);
            Write(messages, "Damaged pallet");
            TapIcon(messages, "SendMessageCommand");

            // The button with a TouchEffect is held for two seconds, which records the voice
            // message.
            Press(AndroidHost.Invoke(() => Descendants(messages).OfType<CustomButton>().Single(b => b.Effects.OfType<TouchEffect>().Any())), TimeSpan.FromSeconds(2));
            // Three messages from the vehicle, one of them carrying the voice text, show that all
            // three sends were made.
            WaitFor<MessagesPage>(p => Shown(p).Count(m => m.Message.FromVehicle) == 3 && Shown(p).Any(m => m.Text == Strings.MessageList_VoiceAttachmentText));

            // A null extension marks the text-only message, which has no file to check.
            foreach (var (text, attachment) in new[] { ("On my way", null), ("Damaged pallet", ".jpg"), (Strings.MessageList_VoiceAttachmentText, ".aac") })
            {
                var sent = Received<MessageDto>(server, Routes.SendMessage, m => m.Text == text);
                if (attachment != null)
                {
                    var file = Received<FileDto>(server, Routes.AddFile, f => f.MessageGuid == sent.Guid && f.Filename.EndsWith(attachment));
                    Assert.Equal(file.Length, Uploaded(server, file).Length);
                }
            }

            Notification notification = null;
            // The notification is captured inside the predicate and found by its ToString
            // containing the dispatcher's text.
            InTouch.Tests.Start.RunningApp.WaitUntil(() => (notification = AndroidHost.Notifications.Values.FirstOrDefault(n => n.ToString().Contains("Unload at ramp 2"))) != null, "no notification");
            AndroidHost.Invoke(() => notification.ContentIntent.Send());
            // NeedsConfirmation being false on the shown message is the app's side of the
            // acknowledgement.
            WaitFor<MessagesPage>(p => Shown(p).Any(m => m.Text == "Unload at ramp 2" && !m.Message.NeedsConfirmation));

            Assert.True(Received<MessageStatusDto>(server, Routes.SendMessageStatus, s => s.Guid == dispatched.Guid && s.Confirmed) != null);
            lock (server.State)
            {
                var read = server.State.Companies[0].Vehicles[0].Messages.Single(m => m.Text.StartsWith("Please call dispatch"));
                Assert.Equal(MessageStatus.Read, read.Status);
                // SkipWhile drops every status before the first Read. For example, Arrived, Read
                // passes, but Arrived, Read, Arrived fails.
                Assert.DoesNotContain(MessageStatus.Arrived, server.State.Received.Select(r => r.Body).OfType<MessageStatusDto>().Where(s => s.Guid == read.Guid).Select(s => s.Status).SkipWhile(s => s != MessageStatus.Read));
            }
        }

        /// <summary>
        /// While the page has no list view model yet, an empty array is returned, so predicates can
        /// run before binding.
        /// </summary>
        private static IMessageViewModel[] Shown(Page page) => (page.BindingContext as IMessageListViewModel)?.Messages.ToArray() ?? Array.Empty<IMessageViewModel>();

        /// <summary>
        /// Write sets the text of the page's only Editor, on the UI thread.
        /// </summary>
        private static void Write(Page page, string text) => AndroidHost.Invoke(() => Descendants(page).OfType<Editor>().Single().Text = text);
    }
}
