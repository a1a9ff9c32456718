using System;
using System.Linq;
using Com.Honeywell.Aidc;
using Android.App;
using Autofac;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Checklist;
using Pelbevio.InTouch.XForms.Views.Customs;
using Pelbevio.InTouch.XForms.Views.Stop;
using Pelbevio.Mobile.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class ChecklistTests
    {
        // The seed's tour start checklist (10): Done with its mandatory fields empty is refused and the page stays;
        // filled and confirmed, the tour starts and its status reaches the server with the checklist's answers.
        [Fact]
        public void TourStartChecklistRefusesEmptyFieldsThenGoesWithTheTourStatus()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogIn();
            Select<IToursListElementViewModel>(WaitFor<ToursListPage>(p => true), t => t.Tour.Id == 501);
            Tap(WaitFor<TourPage>(p => p.BindingContext != null), Strings.StationList_StartTourButton);
            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<Switch>().Any());
            Tap(checklist, Strings.Checklist_Done);
            Assert.Empty(PlatformDialogs.Alerts);
            Assert.Same(checklist, WaitFor<ChecklistPage>(p => !((IChecklistViewModel)p.BindingContext).IsValid));

            AndroidHost.Invoke(() => Descendants(checklist).OfType<Switch>().Single().IsToggled = true);
            Type(checklist, "Mileage (km) *", "123456");
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            WaitFor<TourPage>(p => !((ITourDetailsViewModel)p.BindingContext).IsTourStartVisible);
            var status = Received<TourStatusDto>(server, Routes.SendTourStatus, s => s.Status == TourStatus.Active);
            Assert.Contains("123456", status.CustomData);
        }

        // The login checklist (40), turned on in the server's configuration: every field type the checklist page builds
        // is filled as a user does, the contact from a vCard read by the device's scanner, the sub-checklist in its own
        // page; sent, its answers (the sub-checklist's too) reach the server and its drawings the blob storage.
        [Fact]
        public void LoginChecklistTakesEveryFieldTypeAndSendsAnswersAndDrawings()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"LoginChecklistNumber\": 40 }", server.State.Companies[0].Vehicles[0].Configuration);
            using var app = new RunningApp(server.Url, "Honeywell");
            LogIn();

            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<SketchPad>().Any());
            // Upright on a phone, the sides of a segment group are stacked.
            Assert.Equal(FlexDirection.Column, AndroidHost.Invoke(() => Descendants(checklist).OfType<ChecklistItemSegmentGroupView>().First().Children.OfType<FlexLayout>().Single().Direction));
            AndroidHost.Invoke(() =>
            {
                Descendants(checklist).OfType<DatePicker>().First().Date = new DateTime(2025, 3, 3);
                Descendants(checklist).OfType<Picker>().Single().SelectedItem = "Half";
                Descendants(checklist).OfType<Switch>().Single().IsToggled = true;
            });
            TapText(checklist, "Wet");
            Type(checklist, "Front remarks", "Scratch on bumper");
            Type(checklist, "Reefer temperature", "-18.5");
            TapText(checklist, "Trailer");
            Type(checklist, "Axles", "3");

            Tap(checklist, "First-aid kit");
            var sub = WaitFor<ChecklistPage>(p => p != checklist);
            Type(sub, "Kit number *", "FA-7");
            Tap(sub, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);
            WaitFor<ChecklistPage>(p => p == checklist);

            Assert.True(AndroidHost.Invoke(() => BarcodeReader.Scan("BEGIN:VCARD\nVERSION:3.0\nN:Lager;Max\nFN:Max Lager\nORG:Demo Transport Hub\nEND:VCARD")));
            WaitFor<ChecklistPage>(p => Descendants(p).OfType<Entry>().Any(e => e.Placeholder == "Company" && e.Text == "Demo Transport Hub"));

            var pads = AndroidHost.Invoke(() => Descendants(checklist).OfType<SketchPad>().ToList());
            Draw(pads[0], new Point(50, 50), new Point(150, 60), new Point(250, 70));
            Tap(checklist, "Stamps");
            Tap(checklist, "Dent");
            Draw(pads[1], new Point(100, 100));

            // A download with new data while the checklist is open refreshes the main menu once it shows again: the
            // checklist done is not asked again.
            lock (server.State)
                server.State.SendToVehicle(4711, "T1", "Ramp 2 is free", false);
            RunningApp.WaitUntil(() => SoloDependencyProvider.MainScope.Resolve<IDataRepository>().VehicleSession?.Vehicle.Messages.Any(m => m.Text == "Ramp 2 is free") == true, "the dispatcher's message was not downloaded");
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            WaitFor<ToursListPage>(p => true);
            var status = Received<StatusDto>(server, Routes.SendStatus, s => s.Type == "XmlChecklistStatus");
            var values = JObject.Parse(status.StatusJson).SelectTokens("Result.Items[*]").ToDictionary(i => (string)i["Matchcode"], i => (string)i["Value"]);
            Assert.Equal(("Wet", "Half", "Scratch on bumper", "-18.5", "3", "FA-7", "1"), (values["WEATHER"], values["FUEL"], values["FRONTNOTE"], values["TEMP"], values["AXLES"], values["KITNO"], values["DENT"]));
            Assert.Contains("Demo Transport Hub", values["CONTACT"]);
            foreach (var drawing in new[] { "_SHIFT_SIGN_1.jpg", "_SHIFT_DAMAGE_1.jpg" })
            {
                var file = Received<FileDto>(server, Routes.AddFile, f => f.Filename.EndsWith(drawing));
                Assert.Equal(file.Length, Uploaded(server, file).Length);
            }
        }

        // At the loading stop, the first position's checklist (50) opened from its button, then the stop's checklist
        // (20) from the stop page's menu: their answers go with the stop's statuses, the photo and the signature to the blob storage.
        [Fact]
        public void PositionAndStopChecklistsGoWithTheStopStatusesAndPhotoAndSignatureToTheBlobStorage()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);

            WaitFor<StopsPage>(p => Descendants(p).OfType<StopItemPositionsView>().Any());
            Tap(AndroidHost.Invoke(() => Descendants(stop).OfType<StopItemPositionsView>().First()), "Pallet check");
            var position = WaitFor<ChecklistPage>(p => p.BindingContext != null);
            Type(position, "Layers *", "4");
            Tap(position, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);
            WaitFor<StopsPage>(p => true);

            ToolbarItem(stop, Strings.Functions_Checklist);
            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<SketchPad>().Any());
            AndroidHost.Invoke(() => Descendants(checklist).OfType<Picker>().Single().SelectedItem = "Yes");
            Photograph(640, 480, canvas => canvas.DrawRect(100, 100, 300, 200, new SKPaint { Color = SKColors.SaddleBrown }));
            Tap(AndroidHost.Invoke(() => Descendants(checklist).OfType<ChecklistItemDocumentView>().Single()), null);
            Choose(Strings.Functions_Checklist, Strings.Functions_Camera);
            WaitFor<ChecklistPage>(p => Descendants(p).OfType<ChecklistItemDocumentView>().Single().BindingContext is IChecklistItemDocumentViewModel { Attachments.Count: 1 });
            Draw(AndroidHost.Invoke(() => Descendants(checklist).OfType<SketchPad>().Single()), new Point(50, 50), new Point(250, 70));
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            WaitFor<StopsPage>(p => true);
            var status = Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.StationId == 5011 && s.Status == StationStatus.ChecklistDone);
            Assert.Contains("\"Yes\"", status.Checklist);
            Assert.Contains("\"LAYERS\",\"CarloFieldPropertyPath\":null,\"Value\":\"4\"", Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.Status == StationStatus.PositionInfo).Checklist);
            foreach (var name in new[] { "900501_80011_LOADING_SIGN_1.jpg", "900501_80011_LOADING_PHOTO.jpg" })
            {
                var file = Received<FileDto>(server, Routes.AddFile, f => f.Filename == name);
                Assert.Equal(file.Length, Uploaded(server, file).Length);
            }
        }

        // With SSCC scanning on at loading stops (a switch of the server's configuration), the driver arrives at the
        // started tour's first stop and marks a pallet "Damaged" from its menu: the SSCC checklist (60) asks how, and
        // the answer goes with the code's status when the driver departs (the other pallets left unscanned).
        [Fact]
        public void SsccChecklistGoesWithTheCodesStatus()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"SsccConfigurationLoadingActive\": true, \"StrictStatusOrder\": true }", server.State.Companies[0].Vehicles[0].Configuration);
            using var app = new RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(StartTour(501), 5011, arrive: true);

            var pallet = WaitFor<StopsPage>(p => Descendants(p).OfType<StopItemSSCCView>().Any(v => Shown(v.Children.OfType<CustomButton>().Single())));
            Tap(AndroidHost.Invoke(() => Descendants(pallet).OfType<StopItemSSCCView>().First()), null);
            Choose(Strings.Function_ScanningStatus, "Damaged");
            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<Picker>().Any());
            AndroidHost.Invoke(() => Descendants(checklist).OfType<Picker>().Single().SelectedItem = "Crushed");
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            WaitFor<StopsPage>(p => Descendants(p).OfType<Label>().Any(l => l.Text == "Damaged"));
            ToolbarItem(stop, Strings.Functions_Status);
            Choose(Strings.StationDetails_StatusSelectionTitle, Strings.StationStatusView_ActionMarkAsDeparted);
            Answer(Strings.Dialog_ScanningIncomplete_Caption, true);
            var status = Received<StatusDto>(server, Routes.SendStatus, s => s.Type == "SsccScannedStatus");
            Assert.Contains("340123450000000017", status.StatusJson);
            Assert.Contains("Crushed", status.StatusJson);
        }
    }
}
