using System.Linq;
using Android.App;
using Autofac;
using InTouch.Tests.Start;
using InTouchServer;
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Common;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class StopTests
    {
        // The started tour's first stop shows the seed's details: its lines, the associated unloading stop, positions
        // and SSCC codes; swiping the carousel shows the next stops with their address and contact. A photo taken there
        // shows among its attachments. The status button steps through arrival, start and end of loading and departure
        // (a problem reported on the way), each reaching the server (downloaded back, the started stop stays started);
        // the departed stop leaves the carousel.
        [Fact]
        public void StopShowsItsDetailsAndItsStatusesReachTheServer()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"SsccConfigurationLoadingActive\": true, \"AllowToSelectMessagesForProblems\": true, \"LoadingChecklistAction\": \"None\" }", server.State.Companies[0].Vehicles[0].Configuration);
            using var app = new RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(StartTour(501), 5011);
            foreach (var text in new[] { "Ramp 4", "DE, 04109 Leipzig, Markt 1", "2 positions", "2<br />Beverages", "Pallet 2/2" })
                RunningApp.WaitUntil(() => Shows(stop, text), text + " not shown");
            Swipe(stop);
            RunningApp.WaitUntil(() => Shows(stop, "Lena Kauf") && Shows(stop, "DE, 10115 Berlin, Invalidenstrasse 1"), "the next stop is not shown");
            Swipe(stop, false);

            Photograph(400, 300, c => c.DrawCircle(200, 150, 80, new SKPaint { Color = SKColors.Blue }));
            ToolbarItem(WaitFor<StopsPage>(p => Shows(p, "Ramp 4")), Strings.Functions_Camera);
            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Count == 1);
            Received<FileDto>(server, Routes.AddFile, f => f.Type == FileType.Picture && f.StationId == 80011);

            Tap(stop, Strings.StationStatusView_ActionMarkAsArrived);
            Tap(stop, Strings.StationStatusView_ActionStartLoading);
            Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.StationId == 5011 && s.Status == StationStatus.WorkStarted);
            var data = AndroidHost.Invoke(() => SoloDependencyProvider.MainScope.Resolve<IDataRepository>());
            RunningApp.WaitUntil(() => { lock (server.State) return data.VehicleSession.Vehicle.ModificationCounter == server.State.Companies[0].Vehicles[0].ModificationCounter; }, "the server's statuses were not downloaded");
            Assert.Equal(StationStatus.WorkStarted, data.VehicleSession.Vehicle.Tours.SelectMany(t => t.Stations).Single(s => s.Id == 5011).Status);
            ToolbarItem(stop, Strings.Functions_Problem);
            Choose(Strings.Functions_Problem, "Goods damaged");
            Tap(stop, Strings.StationStatusView_ActionEndLoading);
            Tap(stop, Strings.StationStatusView_ActionMarkAsDeparted);
            WaitFor<TourPage>(p => true);

            Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.StationId == 5011 && s.Status == StationStatus.Departed);
            lock (server.State)
                Assert.Equal(new[] { StationStatus.Arrived, StationStatus.WorkStarted, StationStatus.Error, StationStatus.WorkEnded, StationStatus.Departed }.Order(),
                    server.State.Received.Select(r => r.Body).OfType<StationStatusDto>().Where(s => s.StationId == 5011).Select(s => s.Status).Order()); // statuses queued together may go in another order
            Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.Status == StationStatus.Error && s.DetailXml == "Goods damaged");
        }

        // At the arrived loading stop the driver adds a position (amount and packaging; articles are configured) and
        // edits it from its menu: the stop lists it with the changed values, and the position reaches the server, for
        // the stop and its unloading stop, when the driver departs.
        [Fact]
        public void PositionIsAddedEditedAndSentOnDeparture()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"CreatingPositionsAllowed\": true, \"Articles\": [ \"Beverages\", \"Spare parts\" ], \"LoadingChecklistAction\": \"None\" }", server.State.Companies[0].Vehicles[0].Configuration);
            using var app = new RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(StartTour(501), 5011);
            Tap(stop, Strings.StationStatusView_ActionMarkAsArrived);
            ToolbarItem(stop, Strings.Functions_Create_Position);
            Fill(WaitFor<AddItemPage>(p => p.BindingContext != null), "3", "Euro pallet", "Beverages");
            RunningApp.WaitUntil(() => Shows(stop, "3<br />Euro pallet<br />Beverages"), "the new position is not listed");
            TapIcon(stop, nameof(IPositionViewModel.ShowEditCommand));
            Choose(Strings.Edit_Position_Functions, Strings.Functions_Edit_Position);
            Fill(WaitFor<AddItemPage>(p => p.BindingContext != null), "5", "Euro pallet", "Spare parts");
            RunningApp.WaitUntil(() => Shows(stop, "5<br />Euro pallet<br />Spare parts") && !Shows(stop, "3<br />Euro pallet<br />Beverages"), "the edited position is not listed");

            Tap(stop, Strings.StationStatusView_ActionStartLoading);
            Tap(stop, Strings.StationStatusView_ActionEndLoading);
            Tap(stop, Strings.StationStatusView_ActionMarkAsDeparted);
            var item = JsonConvert.DeserializeObject<UpdateOrderItemStatus>(Received<StatusDto>(server, Routes.SendStatus, s => s.Type == nameof(UpdateOrderItemStatus)).StatusJson);
            Assert.Equal((5011, 5013, 5m, "Euro pallet", "Spare parts"), (item.StationId, item.UnloadingStationId, item.Amount, item.Package, item.Content));
            lock (server.State)
                Assert.Equal(2, server.State.Companies[0].Vehicles[0].Tours.First().Stations.Count(s => s.Positions.Any(p => p.ItemGuid == item.ItemGuid)));
        }

        /// <summary>Fills the add item page with the amount, packaging and article and saves the position.</summary>
        private static void Fill(AddItemPage page, string amount, string packaging, string article)
        {
            AndroidHost.Invoke(() =>
            {
                Descendants(page).OfType<Entry>().Single().Text = amount;
                var pickers = Descendants(page).OfType<Picker>().ToList();
                (pickers[0].SelectedItem, pickers[1].SelectedItem) = (packaging, article);
            });
            ToolbarItem(page, Strings.AddItem_Save);
            Choose(Strings.Item, Strings.Position_Save);
        }
    }
}
