using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.ViewModels;
using Xunit;

namespace InTouch.Tests.ViewModels
{
    public class ViewModelRulesTests
    {
        // Accepting is forced and only one tour may be active: a new tour offers accept/decline, an
        // accepted one the start unless another tour is active, the active one its reset (its stops
        // are open, so no end).
        [Theory]
        [InlineData("ArrivedUnread", false, true, false, false)]
        [InlineData("Accepted", false, false, true, false)]
        [InlineData("Accepted", true, false, false, false)]
        [InlineData("Active", false, false, false, true)]
        public async Task TheTourCommandsFollowTheTourStatus(string status, bool otherTourActive, bool acceptDecline, bool start, bool reset)
        {
            using var app = await ViewModelApp.StartAsync(company =>
            {
                company["Configuration"]["ForceTourAccept"] = true;
                company["Configuration"]["ActivateTour"] = true;
                var tours = Tours(company);
                tours[0]["Status"] = status;
                if (otherTourActive)
                {
                    tours.Add(Tour(tours[0], 502, "Active", "2025-03-04T06:00:00", null));
                }
            });
            var viewModel = app.Factory.TourDetailsViewModel;

            await viewModel.UpdateAsync(app.Resolve<ITourDataRepository>().AccessTourData().Single(t => t.Id == 501));

            Assert.Equal((acceptDecline, start, reset, false), (viewModel.IsRejectAcceptVisible, viewModel.IsTourStartVisible, viewModel.IsResetVisible, viewModel.IsTourEndVisible));
        }

        // The tour start checklist (10) has a mandatory amount: Done leaves it open without asking
        // until the amount is entered.
        [Fact]
        public async Task AnEmptyMandatoryChecklistFieldKeepsTheChecklistFromBeingDone()
        {
            using var app = await ViewModelApp.StartAsync(company => { });
            var checklist = app.Resolve<IDataRepository>().Configuration.GetChecklistByNumber(10);
            var viewModel = await app.Factory.CreateViewModelAsync<IChecklistViewModel>(checklist);

            await ViewModelApp.TapAsync(viewModel.DoneCommand);
            Assert.False(viewModel.IsValid);
            Assert.Empty(app.NavigationCalls);

            viewModel.ChecklistItemViewModels.OfType<IChecklistItemStringViewModel>().Single(i => i.IsMandatory).Value = "3";
            await ViewModelApp.TapAsync(viewModel.DoneCommand);
            var storage = await viewModel.ResultTask.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.True(storage.Valid && storage.Confirmed);
            Assert.Equal(new[] { nameof(INavigationService.DisplayConfirmationAlertAsync), nameof(INavigationService.BackAsync) }, app.NavigationCalls);
        }

        // Declined and cancelled tours are left out; the rest go by local planned start, else planned start.
        [Fact]
        public async Task TheTourListShowsTheOpenToursByPlannedStart()
        {
            using var app = await ViewModelApp.StartAsync(company =>
            {
                var tours = Tours(company);
                tours.Add(Tour(tours[0], 502, "Read", "2025-03-04T06:00:00", null));
                tours.Add(Tour(tours[0], 503, "Accepted", "2025-03-05T06:00:00", "2025-03-02T09:00:00"));
                tours.Add(Tour(tours[0], 504, "Declined", "2025-03-01T06:00:00", null));
                tours.Add(Tour(tours[0], 505, "Deleted", "2025-03-01T06:00:00", null));
            });
            // The tours page takes it from the factory as its XAML resource.
            var viewModel = ((ViewModelFactory)app.Factory).ToursListViewModel;

            viewModel.OnShow();
            await ViewModelApp.WaitForAsync(() => viewModel.ToursList.Count > 0);

            Assert.Equal(new[] { 503, 501, 502 }, viewModel.ToursList.Select(t => t.Tour.Id));
        }

        // Scanning overs at a position blocks its editing, and the view learns of both when the scanning starts.
        [Fact]
        public async Task ScanningOversAtAPositionBlocksItsEditing()
        {
            using var app = await ViewModelApp.StartAsync(company => { });
            var position = app.Resolve<ITourDataRepository>().AccessTourData().Single(t => t.Id == 501).Stations.Single(s => s.Id == 5011).Positions.First();
            var viewModel = (PositionViewModel)await app.Factory.CreateViewModelAsync<IPositionViewModel>(position);
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            await ViewModelApp.TapAsync(viewModel.ToggleAddingOversCommand);

            Assert.Equal((true, false), (viewModel.IsAddingOvers, viewModel.IsEditAllowed));
            Assert.Contains(nameof(PositionViewModel.IsAddingOvers), changed);
            Assert.Contains(nameof(PositionViewModel.IsEditAllowed), changed);
        }

        private static JArray Tours(JObject company) => (JArray)company["Vehicles"][0]["Tours"];

        /// <summary>A tour without stops like the seed's tour 501.</summary>
        private static JToken Tour(JToken template, int id, string status, string plannedFrom, string localPlannedFrom)
        {
            var tour = template.DeepClone();
            tour["Id"] = id;
            tour["CarloTourNr"] = 900000 + id;
            tour["Status"] = status;
            tour["PlannedFrom"] = plannedFrom;
            tour["LocalPlannedFrom"] = localPlannedFrom;
            tour["Stations"] = new JArray();
            return tour;
        }
    }
}
