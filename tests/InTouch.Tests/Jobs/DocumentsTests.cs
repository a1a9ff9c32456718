/*
 * End-to-end tests of the documents and attachments features: each test starts a local server on
 * port 0 (the system picks a free port), starts the app against server.Url, logs in, drives the
 * screens through the Ui helpers, and then checks what the server received and stored. The `using`
 * declarations dispose of the app before the server, the reverse of the order in which they start.
 * Viewer reaches the in-app PDF viewer through the web view's Android renderer. DeliveryNote
 * writes the PDF form that one test picks as a file. Listed reads the documents tab's groups from
 * its view model.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Webkit;
using Android.App;
using InTouchServer;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.Advanced;
using PdfSharpCore.Pdf.IO;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Checklist;
using Pelbevio.InTouch.XForms.Views.Customs;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PdfPage = Pelbevio.InTouch.XForms.Views.Customs.PdfPage;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static InTouch.Tests.Start.Ui;

    public class DocumentsTests
    {
        // On the documents tab the driver fills the general checklist "Fuel receipt" with a photo of the receipt: it is
        // listed as pending until the app has sent it (a text message with the photo), then as transferred.
        [Fact]
        public void GeneralChecklistIsPendingUntilSentThenTransferred()
        {
            // server.Url holds the port that was actually bound, so the app can only be created
            // after the server has started.
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            Tab(Strings.Menu_Documents);
            // The predicate waits until the documents page has a view model, then the document
            // whose Designation is "Fuel receipt" is chosen from it.
            Select<IDocument>(WaitFor<DocumentsPage>(p => p.BindingContext != null), d => d.Designation == "Fuel receipt");

            // Waiting for the document item view makes sure the checklist has built its items
            // before anything is typed.
            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<ChecklistItemDocumentView>().Any());
            // The value 55.5 comes back later in two places: the sent text as "Litres:55.5" and
            // the listed designation "Fuel receipt - 55.5".
            Type(checklist, "Litres *", "55.5");
            Photograph(480, 640, canvas => canvas.DrawText("55.5 l", 100, 300, new SKPaint { TextSize = 60 }));
            // The item view is looked up inside AndroidHost.Invoke, so the view tree is read on
            // the UI thread.
            Tap(AndroidHost.Invoke(() => Descendants(checklist).OfType<ChecklistItemDocumentView>().Single()), null);
            Choose(Strings.Functions_Checklist, Strings.Functions_Camera);
            // One attachment on the item's view model shows that the photo is in place before Done
            // is tapped.
            WaitFor<ChecklistPage>(p => Descendants(p).OfType<ChecklistItemDocumentView>().Single().BindingContext is IChecklistItemDocumentViewModel { Attachments.Count: 1 });
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            // Listed matches designations by prefix, so "Fuel receipt - 55.5" also matches a
            // designation that continues after the value.
            WaitFor<DocumentsPage>(p => Listed(p, Strings.Checklists_Pending, "Fuel receipt - 55.5"));
            var message = Received<MessageDto>(server, Routes.SendMessage, m => m.Text.Contains("Litres:55.5"));
            // The file is tied to the message through MessageGuid, not by its name.
            var file = Received<FileDto>(server, Routes.AddFile, f => f.MessageGuid == message.Guid);
            // The length declared in the FileDto must equal the bytes in storage, so a partial
            // upload fails here.
            Assert.Equal(file.Length, Uploaded(server, file).Length);
            // Both conditions are checked in one wait, so the test needs a moment when the entry
            // is transferred and no "Fuel receipt" entry is still pending.
            WaitFor<DocumentsPage>(p => Listed(p, Strings.Checklists_Transferred, "Fuel receipt - 55.5") && !Listed(p, Strings.Checklists_Pending, "Fuel receipt"));
        }

        // At a stop the driver takes a photo and attaches a text document picked in a files app: tapped, the photo
        // opens in the app's gallery and the document in the viewer app installed for it; both reach the server.
        [Fact]
        public void StopAttachmentsOpenInTheGalleryOrInAnotherApp()
        {
            InstallApp("com.example.files", Intent.ActionGetContent, "*/*");
            InstallApp("com.example.viewer", Intent.ActionView, "text/plain");
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);

            Photograph(640, 480, canvas => canvas.DrawRect(50, 50, 300, 200, new SKPaint { Color = SKColors.SteelBlue }));
            ToolbarItem(stop, Strings.Functions_Camera);
            // CreateTempSubdirectory makes a new folder on each run, so note.txt cannot collide
            // with a file left by an earlier run.
            var note = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "note.txt");
            File.WriteAllText(note, "Gate code 4711");
            ToolbarItem(stop, Strings.Functions_Document);
            InTouch.Tests.Start.RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Any(a => a.PackageName == "com.example.files"), "no files app");
            AndroidHost.ExternalActivities.Single(a => a.PackageName == "com.example.files").Finish(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("file://" + note)));

            // The wait for two attachments covers both the photo and the note. Below, index 0 is
            // expected to be the photo (it opens the gallery) and index 1 the note.
            var attachments = ((IStopCarouselViewModel)WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Count == 2).BindingContext).ActiveStopViewModel.Attachments;
            // The first view bound to the attachment that has gesture recognizers is the thumbnail
            // the driver taps.
            TapView(AndroidHost.Invoke(() => Descendants(stop).OfType<View>().First(v => v.BindingContext == attachments[0] && v.GestureRecognizers.Any())));
            var gallery = WaitFor<GalleryPage>(p => ((IGalleryViewModel)p.BindingContext).Attachments.Count == 2);
            ToolbarItem(gallery, Strings.Gallery_Close);

            // The stops page is looked up again after the gallery closes, and the note's thumbnail
            // is searched for inside it.
            TapView(AndroidHost.Invoke(() => Descendants(WaitFor<StopsPage>(p => true)).OfType<View>().First(v => v.BindingContext == attachments[1] && v.GestureRecognizers.Any())));
            InTouch.Tests.Start.RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Any(a => a.PackageName == "com.example.viewer" && a.Intent.Data.ToString().EndsWith(".txt")), "the viewer got no document");
            // Each extension needs its own AddFile record, and a stored upload for that record.
            foreach (var extension in new[] { ".jpg", ".txt" })
                Uploaded(server, Received<FileDto>(server, Routes.AddFile, f => f.Filename.EndsWith(extension)));
        }

        // On the documents tab the driver opens the company's link: the app's web page shows it and loads its address.
        [Fact]
        public void CompanyLinkOpensInTheWebPage()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            Tab(Strings.Menu_Documents);
            Select<IDocument>(WaitFor<DocumentsPage>(p => p.BindingContext != null), d => d.Designation == "Delivery terms");

            // The web page counts only when its title view shows "Delivery terms" and its single
            // WebView has the company's URL as its source.
            var web = WaitFor<WebPage>(p => Descendants(NavigationPage.GetTitleView(p)).OfType<Label>().Any(l => l.Text == "Delivery terms") && Descendants(p).OfType<Xamarin.Forms.WebView>().Single().Source is UrlWebViewSource { Url: "https://example.com/terms" });
            ToolbarItem(web, Strings.Checklist_Cancel);
            WaitFor<DocumentsPage>(p => true);
        }

        // On a stop the driver scans a delivery note with the camera: the app finds the light sheet on the dark desk, the
        // driver crops and filters it and saves; the PDF is attached to the stop and reaches the server's blob storage.
        [Fact]
        public void ScannedDocumentIsFoundCroppedFilteredAttachedAndSent()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);
            // The image is 600 by 800 pixels: a dark background with a light sheet from (150, 160)
            // to (450, 640), which is 300 by 480 pixels.
            Photograph(600, 800, canvas =>
            {
                canvas.Clear(SKColors.DarkSlateGray);
                canvas.DrawRect(new SKRect(150, 160, 450, 640), new SKPaint { Color = SKColors.WhiteSmoke });
            });
            ToolbarItem(stop, Strings.Functions_Scan_Document);
            Choose(Strings.Document_Scanning_Choose, Strings.Document_Scanning_Camera);

            var scanning = WaitFor<DocumentScanningPage>(p => p.BindingContext is IDocumentScanningViewModel { DocumentScanningState: DocumentScanningState.Review });
            // The corners are asked for within the whole image rectangle, so their centres are in
            // the image's own pixels.
            var corners = AndroidHost.Invoke(() => ((IDocumentScanningViewModel)scanning.BindingContext).CurrentPage.GetCorners(new SKRect(0, 0, 600, 800)).Select(c => c.Center).ToArray());
            // The expected corners run clockwise from the top left of the sheet. Each found corner
            // may be up to 20 pixels off; for example, (158, 166) is about 10 pixels from (150,
            // 160) and still passes.
            Assert.Equal(new[] { new SKPoint(150, 160), new SKPoint(450, 160), new SKPoint(450, 640), new SKPoint(150, 640) }, corners, (a, b) => SKPoint.Distance(a, b) < 20);
            Tap(scanning, Strings.Document_Scanning_Crop);
            Tap(scanning, Strings.Document_Scanning_Filter);
            Select<CustomToolbarItem>(scanning, i => i.Text == Strings.Document_Scanning_AutoAdjust);
            // Both sides are sorted, so the filter settings must match the auto-adjust set in
            // content, in any order.
            Assert.Equal(PageFilter.AutoAdjustSettings.OrderBy(f => f), ((IDocumentScanningViewModel)scanning.BindingContext).CurrentPage.PageFilter.CurrentSettings.OrderBy(f => f));
            Tap(scanning, Strings.Document_Scanning_Save_Title);
            // The confirmation dialog's caption is the same string as the save button's title.
            Answer(Strings.Document_Scanning_Save_Title, true);

            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Any(a => a.FileName.EndsWith(".pdf")));
            var file = Received<FileDto>(server, Routes.AddFile, f => f.Filename.EndsWith(".pdf"));
            var pdf = Uploaded(server, file);
            // Every PDF file begins with the bytes "%PDF", so the blob is checked as a PDF and not
            // only for its name.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        }

        // On a stop the driver attaches a delivery note (a PDF form) from the phone's files, opens it in the app's viewer,
        // fills its receiver field, signs on the pad and saves: the signed PDF, filled in, is attached and reaches the server.
        [Fact]
        public void PdfDocumentIsFilledSignedAttachedAndSent()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            var stop = OpenStop(501, 5011);
            // PickFile is given the file to return and the action that opens the picker.
            PickFile(DeliveryNote(), () => ToolbarItem(stop, Strings.Functions_Document));
            Frame thumb = null;
            // thumb is captured inside the predicate. SingleOrDefault throws if more than one
            // frame is bound to an attachment.
            WaitFor<StopsPage>(p => (thumb = Descendants(p).OfType<Frame>().SingleOrDefault(f => f.BindingContext is IAttachmentViewModel)) != null);
            // The tap is raised directly on the recognizer, on the UI thread.
            AndroidHost.Invoke(() => thumb.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(thumb));

            // Viewer returns null while the web view has no renderer yet, so the wait also waits
            // for the viewer to exist.
            var pdf = WaitFor<PdfPage>(p => Viewer(p)?.EditingEnabled == true);
            Viewer(pdf).Fill("Receiver", "Anna Berger");
            Viewer(pdf).Press("EnableSignature");
            var pad = Descendants(pdf).OfType<SketchPad>().Single();
            // The pad is enabled only after "EnableSignature" takes effect, so drawing waits for
            // it.
            InTouch.Tests.Start.RunningApp.WaitUntil(() => pad.IsEnabled, "no signature pad");
            Draw(pad, new Point(60, 60), new Point(200, 120), new Point(300, 80));
            Viewer(pdf).Press("CloseDocument");
            Choose(Strings.Dialog_PdfDocument_Close_Caption, Strings.Signature_Save);

            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Any(a => a.FileName.Contains("_signed")));
            var file = Received<FileDto>(server, Routes.AddFile, f => f.Filename.Contains("_signed"));
            // Import mode opens the uploaded bytes for reading only.
            using var signed = PdfReader.Open(new MemoryStream(Uploaded(server, file)), PdfDocumentOpenMode.Import);
            // The field is found by the name "Receiver" that DeliveryNote gave it through /T.
            Assert.Equal("Anna Berger", ((PdfTextField)signed.AcroForm.Fields["Receiver"]).Text);
            // The note as built has one content stream, the rectangle; after signing, the first
            // page is expected to hold two.
            Assert.Equal(2, signed.Pages[0].Contents.Elements.Count);
        }

        /// <summary>
        /// The single PdfWebView is found, its platform renderer is cast to WebViewRenderer, and
        /// its Control's Page is read; the result is null while no renderer exists.
        /// </summary>
        private static PdfViewerPage Viewer(PdfPage page) =>
            ((WebViewRenderer)Platform.GetRenderer(Descendants(page).OfType<PdfWebView>().Single()))?.Control.Page;

        /// <summary>A one-page delivery note with a text field "Receiver", in a file as the phone keeps it.</summary>
        private static string DeliveryNote()
        {
            var document = new PdfDocument();
            var page = document.AddPage();
            using (var graphics = XGraphics.FromPdfPage(page))
                graphics.DrawRectangle(XPens.Black, 50, 700, 300, 30);
            var field = new PdfDictionary(document);
            // /FT /Tx makes a text field and /T names it. /Annot with the /Widget subtype lets the
            // same dictionary serve as the field's widget on the page.
            foreach (var (key, value) in new (string, PdfItem)[] { ("/FT", new PdfName("/Tx")), ("/T", new PdfString("Receiver")), ("/Type", new PdfName("/Annot")), ("/Subtype", new PdfName("/Widget")), ("/Rect", new PdfRectangle(new XRect(50, 50, 300, 30))) })
                field.Elements[key] = value;
            // Adding the dictionary as an indirect object gives it the Reference that the page and
            // the form both point to.
            document.Internals.AddObject(field);
            page.Elements["/Annots"] = new PdfArray(document, field.Reference);
            var form = new PdfDictionary(document);
            form.Elements["/Fields"] = new PdfArray(document, field.Reference);
            document.Internals.AddObject(form);
            // The catalog's /AcroForm entry is what makes the field visible as a form field to a
            // reader such as PdfReader in the test above.
            document.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
            var path = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "delivery-note.pdf");
            document.Save(path);
            return path;
        }

        /// <summary>
        /// Groups are matched by Name, and documents within them by the start of their Designation.
        /// </summary>
        private static bool Listed(Page page, string group, string document) =>
            ((IDocumentsViewModel)page.BindingContext).Documents.Any(g => g.Name == group && g.Any(d => d.Designation.StartsWith(document)));
    }
}
