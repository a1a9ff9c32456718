using System.Linq;
using Android.App;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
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

            WaitFor<TourPage>(p => ((ITourDetailsViewModel)p.BindingContext).Tour.Status == TourStatus.Active);
            var status = Received<TourStatusDto>(server, Routes.SendTourStatus, s => s.Status == TourStatus.Active);
            Assert.Contains("123456", status.CustomData);
        }
    }
}
