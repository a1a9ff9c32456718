using System.Linq;
using Android.App;
using InTouchServer;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Checklist;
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

        private static bool Listed(Page page, string group, string document) =>
            ((IDocumentsViewModel)page.BindingContext).Documents.Any(g => g.Name == group && g.Any(d => d.Designation.StartsWith(document)));
    }
}
