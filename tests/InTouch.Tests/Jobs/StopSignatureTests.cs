using System.Linq;
using Android.App;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static InTouch.Tests.Start.Ui;

    public class StopSignatureTests
    {
        // From the stop page's menu the driver signs on the signature page and saves: the signature shows among the
        // stop's attachments and reaches the blob storage.
        [Fact]
        public void StopSignatureShowsAtTheStopAndReachesTheBlobStorage()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);

            ToolbarItem(stop, Strings.Functions_Signature);
            var signature = WaitFor<SignaturePage>(p => p.BindingContext != null);
            Draw(AndroidHost.Invoke(() => Descendants(signature).OfType<SketchPad>().Single()), new Point(60, 60), new Point(200, 120), new Point(300, 80));
            ToolbarItem(signature, Strings.Signature_Save);

            var file = Received<FileDto>(server, Routes.AddFile, f => f.Type == FileType.Sketch);
            Assert.Equal(file.Length, Uploaded(server, file).Length);
            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Count == 1);
        }

        // From the stop page's menu the driver enters the loading units given and taken and signs (the configuration
        // asks for a signature): the counts go with the stop's "confirmed" status, the signature to the blob storage.
        [Fact]
        public void LoadingUnitsReturnSendsCountsAndSignature()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);

            ToolbarItem(stop, Strings.Functions_SetManually_LoadingUnitReturn);
            var units = WaitFor<LoadingUnitsReturnPage>(p => Descendants(p).OfType<Entry>().Count() == 2);
            Assert.False(AndroidHost.Invoke(() => ((ILoadingUnitsReturnViewModel)units.BindingContext).IsValid));
            AndroidHost.Invoke(() =>
            {
                var counts = Descendants(units).OfType<Entry>().ToList();
                counts[0].Text = "2";
                counts[1].Text = "1";
            });
            Draw(AndroidHost.Invoke(() => Descendants(units).OfType<SketchPad>().Single()), new Point(60, 60), new Point(200, 120));
            Tap(units, Strings.LoadingUnitReturn_Done);

            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Station.LoadingUnits.Single() is { Given: 2, Taken: 1 });
            var status = Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.Status == StationStatus.Confirmed);
            Assert.Equal("[{\"LoadingUnitMatchcode\":\"EUR\",\"Given\":2,\"Taken\":1}]", status.LoadingUnitsExchange);
            var file = Received<FileDto>(server, Routes.AddFile, f => f.Type == FileType.LoadingUnitSignature);
            Assert.Equal(file.Length, Uploaded(server, file).Length);
        }

        // With SSCC scanning on at loading stops, the driver at the started tour's first stop reads a master label with
        // the device's scanner: the master label page opens and gathers the two pallets read next; saved, they go to
        // the server under the master when the driver departs.
        [Fact]
        public void MasterLabelGathersTheScannedPalletsUnderTheMaster()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"SsccConfigurationLoadingActive\": true, \"StrictStatusOrder\": true }", server.State.Companies[0].Vehicles[0].Configuration);
            using var app = new InTouch.Tests.Start.RunningApp(server.Url, "Honeywell");
            LogIn();
            var stop = OpenStop(StartTour(501), 5011, arrive: true);

            Scan("M100");
            var master = WaitFor<MasterLabelPage>(p => p.BindingContext != null);
            Scan("340123450000000017");
            Scan("340123450000000024");
            WaitFor<MasterLabelPage>(p => ((IMasterLabelViewModel)p.BindingContext).Ssccs.Count == 2);
            ToolbarItem(master, Strings.Master_Label_Done);

            WaitFor<StopsPage>(p => p == stop);
            ToolbarItem(stop, Strings.Functions_Status);
            Choose(Strings.StationDetails_StatusSelectionTitle, Strings.StationStatusView_ActionMarkAsDeparted);
            Answer(Strings.Dialog_ScanningIncomplete_Caption, true);
            foreach (var code in new[] { "340123450000000017", "340123450000000024" })
                Assert.Equal("M100", (string)JObject.Parse(Received<StatusDto>(server, Routes.SendStatus, s => s.Type == "SsccScannedStatus" && s.StatusJson.Contains(code)).StatusJson)["Master"]);
        }
    }
}
