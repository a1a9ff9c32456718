using System;
using System.Linq;
using Android.App;
using Android.Content;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Xamarin.Forms;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class DeepLinkTests
    {
        // Links (a VIEW intent, as a notification or another app sends it) open the settings, messages, documents and
        // tour list tabs, a tour and a stop; a stop's link with a status sets it (the next one, in the seed's strict
        // order), its page open or not (the link followed on the settings tab): the server gets it.
        [Fact]
        public void AppLinksOpenTheirPages()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningApp(server.Url);
            SynchronisationTests.LogInAndDownload();

            void Open<T>(string link, Func<T, bool> ready = null) where T : Page
            {
                AndroidHost.Invoke(() => Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("intouch://" + link))
                    .AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask)));
                WaitFor<T>(ready ?? (page => true));
            }

            Open<SettingsPage>("settings");
            Open<MessagesPage>("messages");
            Open<DocumentsPage>("documents");
            Open<ToursListPage>("tours");
            Open<TourPage>("tour?tour=501", page => ((ITourDetailsViewModel)page.BindingContext)?.Stops?.Any(s => s.Stop.Id == 5011) == true);
            Open<StopsPage>("stop?tour=501&stop=5011", page => ((IStopCarouselViewModel)page.BindingContext)?.ActiveStopViewModel?.Station?.Id == 5011);
            Open<Page>("stop?tour=501&stop=5011&status=Arrived");
            Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.StationId == 5011 && s.Status == StationStatus.Arrived);
            Open<SettingsPage>("settings");
            Open<StopsPage>("stop?tour=501&stop=5013&status=Arrived", page => ((IStopCarouselViewModel)page.BindingContext)?.ActiveStopViewModel?.Station?.Id == 5013);
            Received<StationStatusDto>(server, Routes.SendStationStatus, s => s.StationId == 5013 && s.Status == StationStatus.Arrived);
        }
    }
}
