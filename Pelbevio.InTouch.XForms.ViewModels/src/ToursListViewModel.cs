using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using Utils = Pelbevio.InTouch.XForms.Utils;
    /// <summary>
    /// The data context-holding model for the page containing the tour list.
    /// </summary>
    public class ToursListViewModel : ConnectionAwareViewModel, IToursListViewModel
    {
        #region Members

        /// <summary>
        /// Starts true so the refresh indicator shows until the first fill has finished.
        /// </summary>
        private bool isRefreshing = true;

        #endregion

        #region Properties

        /// <summary>
        /// The list containing the tours.
        /// </summary>
        public Utils.Extensions.SmartObservableCollection<IToursListElementViewModel> ToursList { get; } = new Utils.Extensions.SmartObservableCollection<IToursListElementViewModel>();

        /// <summary>
        /// Command invoking the refreshing of the data on the UI thread.
        /// </summary>
        public Utils.Interfaces.ICustomCommand RefreshCommand { get; }

        /// <summary>
        /// Command invoking the navigation to the following pages based on the tour progress.
        /// </summary>
        public Utils.Interfaces.ICustomCommand ShowTourPageCommand { get; }

        /// <summary>
        /// Status indicator that is true when when the data is being refreshed.
        /// </summary>
        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetValue(ref isRefreshing, value);
        }

        public ToursListViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            Title = AppResources.Properties.Strings.Menu_Tour;

            RefreshCommand = new CustomCommand(ExecuteRefreshCommandAsync);

            // Taps on an element without a tour are ignored by the handler.
            ShowTourPageCommand = new CustomCommand<IToursListElementViewModel>(t => ExecuteShowTourPageCommand(t?.Tour));
        }

        #endregion

        /// <inheritdoc />
        protected override Task RefreshViewModelAsync()
        {
            return FillToursListAsync(ViewModelContext.TourDataRepository.AccessTourData());
        }

        /// <summary>
        /// Refreshes the tour data.
        /// </summary>
        private Task ExecuteRefreshCommandAsync()
        {
            // The reload runs in the background so the UI thread is not blocked while tour data is
            // read.
            return DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
        }

        /// <summary>
        /// Navigates to the following tour page based on the tour progress.
        /// </summary>
        private async Task ExecuteShowTourPageCommand(ITour tour)
        {
            if (tour == null)
            {
                return;
            }

            // The selected tour is stored before navigation starts, so it is already set when the
            // tour page opens.
            ViewModelContext.TourDataRepository.SelectedActiveTour = tour;
            await ViewModelContext.NavigationService.TourAsync(tour);
        }

        private async Task FillToursListAsync(IEnumerable<ITour> tours)
        {
            var list = ToursList;
            // Sorted by local planned start, falling back to the planned start; tours with neither
            // value sort first because null orders before any date.
            var viewModelList = await ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(ToursList, tours.OrderBy(t => t.LocalPlannedFrom ?? t.PlannedFrom), true);
            await list.UpdateAsync(viewModelList, false);
            // Keeps the refresh indicator for at least 500 ms after the list update.
            await Task.Delay(500);
            // The indicator stays on for as long as no configuration is available.
            IsRefreshing = ViewModelContext.ConfigurationProvider.Configuration is null;
        }
    }
}
