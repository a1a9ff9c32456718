using System.IO;
using System.Linq;
using Android.Content;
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
            var note = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "note.txt");
            File.WriteAllText(note, "Gate code 4711");
            ToolbarItem(stop, Strings.Functions_Document);
            InTouch.Tests.Start.RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Any(a => a.PackageName == "com.example.files"), "no files app");
            AndroidHost.ExternalActivities.Single(a => a.PackageName == "com.example.files").Finish(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("file://" + note)));

            var attachments = ((IStopCarouselViewModel)WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel.Attachments.Count == 2).BindingContext).ActiveStopViewModel.Attachments;
            TapView(AndroidHost.Invoke(() => Descendants(stop).OfType<View>().First(v => v.BindingContext == attachments[0] && v.GestureRecognizers.Any())));
            var gallery = WaitFor<GalleryPage>(p => ((IGalleryViewModel)p.BindingContext).Attachments.Count == 2);
            ToolbarItem(gallery, Strings.Gallery_Close);

            TapView(AndroidHost.Invoke(() => Descendants(WaitFor<StopsPage>(p => true)).OfType<View>().First(v => v.BindingContext == attachments[1] && v.GestureRecognizers.Any())));
            InTouch.Tests.Start.RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Any(a => a.PackageName == "com.example.viewer" && a.Intent.Data.ToString().EndsWith(".txt")), "the viewer got no document");
            foreach (var extension in new[] { ".jpg", ".txt" })
                Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == Received<FileDto>(server, Routes.AddFile, f => f.Filename.EndsWith(extension)).Guid);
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

            var web = WaitFor<WebPage>(p => Descendants(NavigationPage.GetTitleView(p)).OfType<Label>().Any(l => l.Text == "Delivery terms") && Descendants(p).OfType<WebView>().Single().Source is UrlWebViewSource { Url: "https://example.com/terms" });
            ToolbarItem(web, Strings.Checklist_Cancel);
            WaitFor<DocumentsPage>(p => true);
        }

        private static bool Listed(Page page, string group, string document) =>
            ((IDocumentsViewModel)page.BindingContext).Documents.Any(g => g.Name == group && g.Any(d => d.Designation.StartsWith(document)));
    }
}
