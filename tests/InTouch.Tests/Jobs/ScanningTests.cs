using System.Linq;
using InTouchServer;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZXing;

namespace InTouch.Tests.Jobs
{
    using static InTouch.Tests.Start.Ui;

    public class ScanningTests
    {
        private const string Pallet = "340123450000000017";

        // On a phone (no scanner built in) the scanning tab's camera reads a pallet's barcode at the started tour's first
        // stop (SSCC scanning on at loading stops): the collector finds its stop and says so, the pallet shows loaded,
        // and its status reaches the server when the driver departs.
        [Fact]
        public void TheCameraReadsAPalletMatchedToItsStop()
        {
            using var server = StartServer();
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(StartTour(501), 5011, arrive: true);

            Tab(Strings.Menu_Scanning);
            WaitFor<ScanningPage>(p => p.BindingContext != null);
            var code = new MultiFormatWriter().encode(Pallet, BarcodeFormat.CODE_128, 600, 200);
            Photograph(800, 600, canvas =>
            {
                for (var x = 0; x < code.Width; x++)
                    if (code[x, 100])
                        canvas.DrawRect(100 + x, 200, 1, 200, new SKPaint { Color = SKColors.Black });
            });
            Snackbar(string.Format(Strings.Notification_Barcode_Found, Pallet, Strings.Notification_Barcode_LoadinStation, "Central warehouse", "Berlin"));
            Android.App.AndroidHost.PressBack();

            WaitFor<StopsPage>(p => p == stop && Descendants(p).OfType<Label>().Any(l => l.Text == "Loaded"));
            ToolbarItem(stop, Strings.Functions_Status);
            Choose(Strings.StationDetails_StatusSelectionTitle, Strings.StationStatusView_ActionMarkAsDeparted);
            Answer(Strings.Dialog_ScanningIncomplete_Caption, true);
            Received<StatusDto>(server, Routes.SendStatus, s => s.Type == "SsccScannedStatus" && s.StatusJson.Contains(Pallet));
        }

        // On a device with a built-in scanner: a read pallet is matched to its stop, read again it is already scanned,
        // and an unknown code is not found; each is told in a snackbar.
        [Fact]
        public void TheDevicesScannerTellsMatchedDuplicateAndUnknownCodes()
        {
            using var server = StartServer();
            using var app = new InTouch.Tests.Start.RunningApp(server.Url, "Honeywell");
            LogIn();
            OpenStop(StartTour(501), 5011, arrive: true);

            Scan(Pallet);
            Snackbar(string.Format(Strings.Notification_Barcode_Found, Pallet, Strings.Notification_Barcode_LoadinStation, "Central warehouse", "Berlin"));
            WaitFor<StopsPage>(p => Descendants(p).OfType<Label>().Any(l => l.Text == "Loaded"));
            Scan(Pallet);
            Snackbar(string.Format(Strings.Notification_Barcode_AlreadyScanned, Pallet));
            Scan("340999");
            Snackbar(string.Format(Strings.Notification_Barcode_NotFound, "340999"));
        }

        private static InTouchServerHost StartServer()
        {
            var server = InTouchServerHost.Start("http://127.0.0.1:0");
            lock (server.State)
                JsonConvert.PopulateObject("{ \"SsccConfigurationLoadingActive\": true, \"StrictStatusOrder\": true }", server.State.Companies[0].Vehicles[0].Configuration);
            return server;
        }
    }
}
