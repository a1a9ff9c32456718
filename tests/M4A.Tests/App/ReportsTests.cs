/*
 * Drives the running app through its camera and report screens and checks on the test server that
 * what was captured arrives byte for byte. Each test starts the server with a tour start checklist
 * count of zero, starts the app against it and opens the first station. Registered then waits for
 * the server to record a file registration, and Uploaded waits for that file's upload-finished
 * call and fetches the stored bytes from the server's blob address. Pictures are random bytes, so
 * byte equality shows the app passed them on unchanged.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using InTouchServer;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Xunit;
using ZXing;
using ZXing.Mobile;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class ReportsTests
    {
        /// <summary>The station's Functions button, then the item of the functions list with the text.</summary>
        private static void Function(string text)
        {
            Tap(Resource.Id.StationDetail_Functions);
            // The caption is looked up on the app's main loop, and Dialog polls until a dialog
            // whose title or message contains it is shown, so the click below cannot run before
            // the list exists.
            var functions = Dialog(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.StationDetail_Functions)));
            // The item is picked by its position among the list's texts, so text must equal an
            // item's text exactly in the app's current language.
            functions.ClickItem(functions.Items.ToList().IndexOf(text));
        }

        /// <summary>A picture's content (what the camera sees); nothing decodes it on the way.</summary>
        private static byte[] Picture() => RandomNumberGenerator.GetBytes(4096);

        /// <summary>The file's content in the server's blob storage, once the app has told the server its upload finished.</summary>
        private static byte[] Uploaded(InTouchServerHost server, FileDto file)
        {
            // Waits for any received upload-finished body with this file's Guid. Received then
            // reads that call from the UploadFileFinished route while holding the server state's
            // lock.
            ToursTests.WaitForServer(server, s => s.Received.Any(r => r.Body is UploadFileFinishedDto u && u.Guid == file.Guid), "the upload of " + file.Filename + " did not finish");
            var finished = Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == file.Guid);
            // The download address is the blob connection with "/customer/" and the reported Url
            // appended to its path. For a path "/blobs" and Url "a/1.jpg", the request goes to
            // "/blobs/customer/a/1.jpg".
            var uri = new UriBuilder(server.State.BlobConnection);
            uri.Path += "/customer/" + finished.Url;
            using var client = new System.Net.Http.HttpClient();
            return client.GetByteArrayAsync(uri.Uri).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until a FileDto body for which fits holds has been received, then returns the
        /// matching body of the AddFile route. what becomes the timeout text, for example "the
        /// picture was not registered".
        /// </summary>
        private static FileDto Registered(InTouchServerHost server, Func<FileDto, bool> fits, string what)
        {
            ToursTests.WaitForServer(server, s => s.Received.Any(r => r.Body is FileDto f && fits(f)), what + " was not registered");
            return Received(server, Routes.AddFile, fits);
        }

        [Fact]
        public void A_picture_taken_at_a_station_is_stored_and_uploaded()
        {
            // With zero tour start checklists, OpenStation can start the tour straight away.
            using var server = StartServer(new { TourStartChecklistNumber = 0 });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            StationsTests.OpenStation(server, 0);

            var picture = Picture();
            // The random picture is written to a fresh temp folder and its path is queued for the
            // camera, so the shutter below yields exactly these bytes.
            var path = Path.Combine(Directory.CreateTempSubdirectory("camera").FullName, "picture.jpg");
            File.WriteAllBytes(path, picture);
            Android.Hardware.Camera.Pictures.Enqueue(path);
            Function(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.Functions_Camera)));
            // The camera screen is recognised by its type name, not through WaitFor<T>.
            WaitUntil(() => AndroidHost.ResumedActivity?.GetType().Name == "CameraActivity", "the camera was not shown");
            Tap(Resource.Id.ButtonTakePicture);

            // The image is identified by its type together with the station id and tour number of
            // the opened station; only then can its upload be fetched.
            var file = Registered(server, f => f.Type == FileType.Image && f.StationId == 80011 && f.Tonr == 900501, "the picture");
            // Full equality with the random content shows the bytes were neither re-encoded nor
            // cut.
            Assert.Equal(picture, Uploaded(server, file));
        }

        [Fact]
        public void The_shutter_with_no_picture_queued_stores_the_cameras_blank_picture()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0 });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            StationsTests.OpenStation(server, 0);

            Function(AndroidHost.Invoke(() => Application.Context.GetString(Resource.String.Functions_Camera)));
            WaitUntil(() => AndroidHost.ResumedActivity?.GetType().Name == "CameraActivity", "the camera was not shown");
            // Nothing was enqueued, so the camera produces its own picture. Only its first two
            // bytes, the JPEG start marker, are known to the test and checked.
            Tap(Resource.Id.ButtonTakePicture);

            var file = Registered(server, f => f.Type == FileType.Image && f.StationId == 80011 && f.Tonr == 900501, "the picture");
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, Uploaded(server, file).Take(2));
        }

        [Fact]
        public void A_report_with_a_value_a_picture_a_signature_and_a_scanned_barcode_is_sent()
        {
            using var server = StartServer(new { TourStartChecklistNumber = 0 });
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            // Registers an external app that answers the image-capture intent in the default
            // category. This gives the report's Take picture button a camera activity to start,
            // which is found below by its package name.
            var capture = new IntentFilter(Android.Provider.MediaStore.ActionImageCapture);
            capture.AddCategory(Intent.CategoryDefault);
            AndroidHost.InstallApp("com.android.camera", "Camera", capture);
            StationsTests.OpenStation(server, 0);

            // The company's report form has come with the company's files.
            var communication = M4AStart.M4AStart.GetAppService<IInternetCommunication>();
            // Forces a synchronization so the company's files are downloaded. The wait passes only
            // once a ReportHtml file is marked Synced.
            communication.TriggerDataSynchronization();
            WaitUntil(() => communication.GetVehicleSession()?.Vehicle.Company.Files.Any(f => f.Type == FileType.ReportHtml && f.Transmitted == TransmissionStatus.Synced) == true, "the report form was not downloaded");
            Function("Delivery report");
            WaitFor<ReportActivity>();
            var web = View<WebView>(Resource.Id.Report_WebView);
            // Form stays null until the page is attached. Loaded is then awaited so that Fill and
            // Tap act on a finished page.
            WaitUntil(() => web.Form != null, "the report page was not loaded");
            var page = web.Form;
            page.Loaded.Wait();

            // A value.
            page.Fill("Remarks", "Wrapping of one pallet torn").Wait();

            // A picture: the system camera writes it where the app asks.
            var picture = Picture();
            page.Tap("Take picture").Wait();
            ExternalActivity camera = null;
            // The assignment inside the condition keeps the found external activity for the steps
            // below.
            WaitUntil(() => (camera = AndroidHost.ExternalActivities.FirstOrDefault(a => a.PackageName == "com.android.camera")) != null, "the camera was not started");
            // Writes the picture to the path of the EXTRA_OUTPUT Uri that the app put into the
            // capture intent, then finishes with Ok so the app reads that file.
            File.WriteAllBytes(((Android.Net.Uri)camera.Intent.Extras.GetParcelable(Android.Provider.MediaStore.ExtraOutput)).Path, picture);
            camera.Finish(Android.App.Result.Ok);
            WaitUntil(() => page.Fields["Photo"].Length > 0, "the picture was not shown");

            // A signature: a stroke drawn on the signature control, saved.
            page.Tap("Sign").Wait();
            var pad = View<SignatureView>(Resource.Id.Report_SignatureView);
            // The stroke is sent only once the control has its bitmap.
            WaitUntil(() => pad.GetBitmap() != null, "the signature control was not prepared");
            AndroidHost.Invoke(() =>
            {
                // Down, Move and Up form one stroke, from (200,300) through (400,400) to
                // (600,350).
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Down, 200, 300));
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Move, 400, 400));
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Up, 600, 350));
            });
            Tap(Resource.Id.Report_Save);
            WaitUntil(() => page.Fields["Signature"].Length > 0, "the signature was not shown");

            // A barcode: a frame the scanner cannot read, then the pallet's label.
            page.Tap("Scan").Wait();
            MobileBarcodeScanner scanner = null;
            WaitUntil(() => (scanner = MobileBarcodeScanner.Current) != null, "the scanner was not started");
            // The white frame holds no code, so DeliverFrame returns false. The frame with the
            // Code 128 label decodes and returns true.
            Assert.False(MobileBarcodeScanner.DeliverFrame(Frame(null)));
            Assert.True(MobileBarcodeScanner.DeliverFrame(Frame("340123450000000017")));
            // The decoded code is taken by clicking OK in the scanner's custom overlay.
            AndroidHost.Invoke(() => scanner.CustomOverlay.FindViewById(Resource.Id.Barcode_OK).PerformClick());
            WaitUntil(() => page.Fields["PalletLabel"] == "340123450000000017", "the code was not taken");

            page.Tap("Send").Wait();
            WaitFor<StationDetailsActivity>();

            // The report (its values, gzip JSON) and its pictures reach the server.
            var report = Registered(server, f => f.Type == FileType.Report && f.StationId == 80011, "the report");
            JArray values;
            // The report body is gzip-compressed JSON; it is decompressed from the downloaded
            // bytes and parsed as an array of Key/Value entries.
            using (var json = new StreamReader(new GZipStream(new MemoryStream(Uploaded(server, report)), CompressionMode.Decompress)))
                values = JArray.Parse(json.ReadToEnd());
            // Gives the Value of the one entry with the key. Single throws if the key is missing
            // or repeated, which fails the test.
            string Value(string key) => (string)values.Single(v => (string)v["Key"] == key)["Value"];
            Assert.Equal("Wrapping of one pallet torn", Value("Remarks"));
            Assert.Equal("340123450000000017", Value("PalletLabel"));
            // The Photo and Signature fields hold checksums. Each one selects the low-quality
            // image registered with the same Checksum, which ties the report to its pictures.
            var photo = Registered(server, f => f.Type == FileType.ImageLowQuality && f.Checksum == Value("Photo"), "the report's picture");
            Assert.Equal(picture, Uploaded(server, photo));
            var signature = Registered(server, f => f.Type == FileType.ImageLowQuality && f.Checksum == Value("Signature"), "the report's signature");
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, Uploaded(server, signature).Take(3)); // a JPEG, as its .jpeg name says
        }

        /// <summary>A camera frame of the code's Code 128 label, or (null) of a blank sheet.</summary>
        private static LuminanceSource Frame(string code)
        {
            // null gives a 400 by 200 white frame: 400*200*4 = 320000 bytes of 0xFF in BGRA order,
            // with no bars to find.
            if (code == null)
                return new RGBLuminanceSource(Enumerable.Repeat((byte)0xFF, 400 * 200 * 4).ToArray(), 400, 200, RGBLuminanceSource.BitmapFormat.BGRA32);
            // The code is drawn as Code 128 at 400 by 200 with a margin of 10. Its pixels are read
            // as BGRA32, like the blank frame.
            var label = new BarcodeWriterPixelData { Format = BarcodeFormat.CODE_128, Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 200, Margin = 10 } }.Write(code);
            return new RGBLuminanceSource(label.Pixels, label.Width, label.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        }
    }
}
