using System;
using System.Linq;
using Android.App;
using InTouchServer;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Checklist;
using Pelbevio.InTouch.XForms.Views.Customs;
using SkiaSharp;
using Xamarin.Forms;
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
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new InTouch.Tests.Start.RunningApp(server.Url);
            LogIn();
            Tab(Strings.Menu_Documents);
            Select<IDocument>(WaitFor<DocumentsPage>(p => p.BindingContext != null), d => d.Designation == "Fuel receipt");

            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<ChecklistItemDocumentView>().Any());
            Type(checklist, "Litres *", "55.5");
            Photograph(480, 640, canvas => canvas.DrawText("55.5 l", 100, 300, new SKPaint { TextSize = 60 }));
            Tap(AndroidHost.Invoke(() => Descendants(checklist).OfType<ChecklistItemDocumentView>().Single()), null);
            Choose(Strings.Functions_Checklist, Strings.Functions_Camera);
            WaitFor<ChecklistPage>(p => Descendants(p).OfType<ChecklistItemDocumentView>().Single().BindingContext is IChecklistItemDocumentViewModel { Attachments.Count: 1 });
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);

            WaitFor<DocumentsPage>(p => Listed(p, Strings.Checklists_Pending, "Fuel receipt - 55.5"));
            var message = Received<MessageDto>(server, Routes.SendMessage, m => m.Text.Contains("Litres:55.5"));
            var file = Received<FileDto>(server, Routes.AddFile, f => f.MessageGuid == message.Guid);
            Assert.Equal(file.Length, Blob(server, Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == file.Guid).Url).Length);
            WaitFor<DocumentsPage>(p => Listed(p, Strings.Checklists_Transferred, "Fuel receipt - 55.5") && !Listed(p, Strings.Checklists_Pending, "Fuel receipt"));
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
            Photograph(600, 800, canvas =>
            {
                canvas.Clear(SKColors.DarkSlateGray);
                canvas.DrawRect(new SKRect(150, 160, 450, 640), new SKPaint { Color = SKColors.WhiteSmoke });
            });
            ToolbarItem(stop, Strings.Functions_Scan_Document);
            Choose(Strings.Document_Scanning_Choose, Strings.Document_Scanning_Camera);

            var scanning = WaitFor<DocumentScanningPage>(p => p.BindingContext is IDocumentScanningViewModel { DocumentScanningState: DocumentScanningState.Review });
            var corners = AndroidHost.Invoke(() => ((IDocumentScanningViewModel)scanning.BindingContext).CurrentPage.GetCorners(new SKRect(0, 0, 600, 800)).Select(c => c.Center).ToArray());
            Assert.Equal(new[] { new SKPoint(150, 160), new SKPoint(450, 160), new SKPoint(450, 640), new SKPoint(150, 640) }, corners, (a, b) => SKPoint.Distance(a, b) < 20);
            Tap(scanning, Strings.Document_Scanning_Crop);
            Tap(scanning, Strings.Document_Scanning_Filter);
            Select<CustomToolbarItem>(scanning, i => i.Text == Strings.Document_Scanning_AutoAdjust);
            Assert.Equal(PageFilter.AutoAdjustSettings.OrderBy(f => f), ((IDocumentScanningViewModel)scanning.BindingContext).CurrentPage.PageFilter.CurrentSettings.OrderBy(f => f));
            Tap(scanning, Strings.Document_Scanning_Save_Title);
            Answer(Strings.Document_Scanning_Save_Title, true);

            WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Any(a => a.FileName.EndsWith(".pdf")));
            var file = Received<FileDto>(server, Routes.AddFile, f => f.Filename.EndsWith(".pdf"));
            var pdf = Blob(server, Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == file.Guid).Url);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        }

        private static bool Listed(Page page, string group, string document) =>
            ((IDocumentsViewModel)page.BindingContext).Documents.Any(g => g.Name == group && g.Any(d => d.Designation.StartsWith(document)));
    }
}
