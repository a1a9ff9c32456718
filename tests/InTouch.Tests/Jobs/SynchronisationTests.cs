using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Autofac;
using Firebase.Messaging;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common;
using Xunit;

namespace InTouch.Tests.Jobs
{
    public class SynchronisationTests
    {
        /// <summary>A transport interval of one minute (the seed has the shortest the app allows, 15 s).</summary>
        internal static readonly string OneMinuteSeed = Seed.With(seed => Seed.Configuration(seed)["DataTransportTimeSpan"] = "00:01:00");

        // Dispatch writes to the driver; the server's push (Type Update) makes the app download at once, long before
        // its one-minute timer: the new message is notified.
        [Fact]
        public void APushMakesTheAppDownloadTheServersChangeAtOnce()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0", OneMinuteSeed);
            using var app = new RunningApp(server.Url);
            LogInAndDownload();
            Thread.Sleep(TimeSpan.FromSeconds(15)); // passes closer together than the app's minimum interval are skipped

            DispatchWrites(server, "Load two more pallets in Leipzig.");
            FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { ["Type"] = "Update", ["SentTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() });

            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.Any(n => n.ContentText == "Load two more pallets in Leipzig."), "the new message was not notified", 20);
        }

        // With the seed's transport interval (15 s, the shortest the app allows), its timer alone brings dispatch's message, and
        // the next pass sends the message's arrival back.
        [Fact]
        public void OnItsTimerTheAppDownloadsAndSendsBack()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogInAndDownload();

            var guid = DispatchWrites(server, "Unloading in Dresden moved to 16:00.");

            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.Any(n => n.ContentText == "Unloading in Dresden moved to 16:00."), "the message was not downloaded", 25);
            RunningApp.WaitUntil(() => Received<MessageStatusDto>(server, Routes.SendMessageStatus).Any(m => m.Guid == guid && m.Status == MessageStatus.Arrived), "its arrival was not sent", 25);
        }

        // With the server out of reach, what the driver does is queued (a stop status, a photo of the stop, a message,
        // a driving period, a position) and a pass on the timer fails; once the server is back, the next pass sends all of it.
        [Fact]
        public void WhatIsQueuedWhileTheServerIsOutOfReachIsSentWhenItIsBack()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogInAndDownload();
            var scope = AndroidHost.Invoke(() => SoloDependencyProvider.MainScope);
            var tours = scope.Resolve<ITourDataRepository>();
            var station = AndroidHost.Invoke(() => tours.AccessTourData().First().Stations.First());
            var files = scope.Resolve<IFileStorage>();

            server.Suspend();
            AndroidHost.Invoke(() => tours.SetStationStatusAsync(station, StationStatus.Arrived, null, false, false)).Wait();
            var photo = AndroidHost.Invoke(() => files.CreateStationAttachmentAsync("Target_photo.jpg", FileType.Picture, station, null)).Result;
            photo.WriteAsync(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 })).Wait();
            files.SendFile(photo);
            AndroidHost.Invoke(() => scope.Resolve<IMessageDataRepository>().CreateNewMessageAsync("Arrived at the warehouse.")).Wait();
            AndroidHost.Invoke(() => scope.Resolve<IDrivingStatus>().SetCurrentDrivingStateAsync(DrivingState.Work, DateTimeOffset.Now)).Wait();
            ((LocationManager)Application.Context.GetSystemService(Context.LocationService)).SetTestProviderLocation(LocationManager.GpsProvider,
                new Location(LocationManager.GpsProvider) { Latitude = 52.5304, Longitude = 13.3847, Accuracy = 8 });
            Thread.Sleep(TimeSpan.FromSeconds(20));
            server.Resume();

            var sent = new[] { Routes.SendStationStatus, Routes.UploadFileFinished, Routes.SendMessage, Routes.SendDrivingPeriod, Routes.SendGpsData };
            RunningApp.WaitUntil(() => sent.All(route => Received<object>(server, route).Any()), "not all was sent", 40);
        }

        /// <summary>Logs in and waits for the first download, whose message from dispatch the app notifies.</summary>
        internal static void LogInAndDownload()
        {
            Ui.LogIn();
            RunningApp.WaitUntil(() => AndroidHost.Notifications.Values.Any(n => n.ChannelId.EndsWith(".Messages")), "the first download was not notified");
        }

        internal static Guid DispatchWrites(InTouchServerHost server, string text)
        {
            var guid = Guid.NewGuid();
            lock (server.State)
            {
                var vehicle = server.State.Companies[0].Vehicles.Single(v => v.Login == "T1");
                vehicle.AddMessage(new Message { Guid = guid, Text = text, Timestamp = DateTimeOffset.Now, Status = MessageStatus.Sent, SenderFirstName = "Eva", CreationTimestamp = DateTime.UtcNow });
                ServerState.Bump(vehicle);
            }

            return guid;
        }

        internal static List<T> Received<T>(InTouchServerHost server, string route)
        {
            lock (server.State)
                return server.State.Received.Where(r => r.Route == route).Select(r => (T)r.Body).ToList();
        }
    }
}
