/*
 * Shows one stop of a tour at a time through a single reused details view model. UpdateAsync finds
 * the chosen station by id, builds AllStops from the visible stations of its tour, and sets
 * Position to that station. Setting Position clamps the index, stores it, and then, on the main
 * thread, hides the details view model, reloads it with the new station and shows it again.
 * RefreshViewModelAsync reacts when the active station is no longer visible, either by going back
 * or by dropping that station from AllStops. Title follows the details view model's page header
 * and is re-read on show, on position change and on scanning state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class StopCarouselViewModel : ConnectionAwareViewModel, IStopCarouselViewModel
    {
        private int position;

        /// <summary>
        /// Holds the one details view model added by InitStops; every position reuses it with a
        /// different station instead of creating one view model per stop.
        /// </summary>
        public IList<IStopDetailsViewModel> Stops { get; } = new List<IStopDetailsViewModel>(1);

        public StopCarouselViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            // AllStops is not set yet, so ActiveStopViewModel is null here and the localized label
            // becomes the title.
            Title = (ActiveStopViewModel as IPageHeader)?.Title ?? Strings.StationDetails_Label;

            // Registers Stops and ActiveStopViewModel as properties tied to Position.
            PropertyChangedUpstreamDownStream.Add(nameof(Position), new List<string> { nameof(Stops), nameof(ActiveStopViewModel) });

            this.InitStops();

            viewModelContext.ScanningStateChanged += this.OnScanningStateChanged;
        }

        public int Position
        {
            // Clamps the stored index to the current list: with 3 stops a stored 5 reads as 2, and
            // with no stops the result is 0.
            get => Math.Max(Math.Min(this.position, this.AllStops.Count - 1), 0);

            set
            {
                // Does nothing when there are no stops, and accepts -1 only while the screen is
                // visible.
                if (this.AllStops.Any() && (this.IsVisible || value != -1))
                {
                    // With 4 stops, a value of 7 becomes 3 and -1 becomes 0.
                    int posToSet = Math.Max(Math.Min(value, this.AllStops.Count - 1), 0);
#pragma warning disable CA1508 // Avoid dead conditional code
#pragma warning disable S2589 // Boolean expressions should not be gratuitous
                    IStation stop = this.AllStops[posToSet];

                    // The title is read before the details view model is reloaded below.
                    Title = (this.ActiveStopViewModel as IPageHeader)?.Title;
                    this.SetValue(ref this.position, posToSet);

                    // This call is not awaited, so the setter returns before the reload finishes.
                    DeviceEx.InvokeOnMainThreadAsync(
                        async () =>
                        {
                            (this.ActiveStopViewModel as IScreenVisibilityAware)?.OnHide();
                            // Awaits a completed task in place of null when there is no details
                            // view model.
                            await (this.ActiveStopViewModel?.UpdateAsync(stop) ?? Task.CompletedTask);
                            (this.ActiveStopViewModel as IScreenVisibilityAware)?.OnShow();
                        });
#pragma warning restore S2589 // Boolean expressions should not be gratuitous
#pragma warning restore CA1508 // Avoid dead conditional code
                }
            }
        }

        /// <summary>
        /// Returns null until AllStops holds at least one station, so callers get no active view
        /// model before the first successful UpdateAsync.
        /// </summary>
        public IStopDetailsViewModel ActiveStopViewModel => this.AllStops?.Any() == true ? this.Stops?.FirstOrDefault() : null;

        private IList<IStation> AllStops { get; set; }

        /// <summary>
        /// The stop list passes the id of the chosen stop; the carousel pages through the visible
        /// stops of its tour, starting at that one.
        /// </summary>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // The id is read as a boxed int and searched across the stations of every tour; when
            // no station matches, nothing changes.
            var stop = this.ViewModelContext.TourDataRepository.AccessTourData()?.SelectMany(t => t.Stations).FirstOrDefault(s => s.Id == data as int?);
            if (stop != null)
            {
                // Keeps the tour's order and always includes the chosen stop even if it is hidden,
                // so IndexOf below finds it.
                this.AllStops = stop.Tour.Stations.Where(s => s == stop || this.ViewModelContext.StationStatusHelper.IsVisible(s)).ToList();
                this.Position = this.AllStops.IndexOf(stop);
            }
        }

        public override void OnShow()
        {
            // Guards against a repeated show, which would otherwise pass OnShow to the details
            // view model twice.
            if (this.IsVisible)
            {
                return;
            }

            base.OnShow();

            (this.ActiveStopViewModel as IScreenVisibilityAware)?.OnShow();

            this.Title = (this.ActiveStopViewModel as IPageHeader)?.Title;
        }

        public override void OnHide()
        {
            if (!this.IsVisible)
            {
                return;
            }

            (this.ActiveStopViewModel as IScreenVisibilityAware)?.OnHide();

            base.OnHide();
        }

        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribes so the context stops calling into this view model after disposal.
                this.ViewModelContext.ScanningStateChanged -= this.OnScanningStateChanged;
            }

            base.Dispose(disposing);
        }

        protected override async Task RefreshViewModelAsync()
        {
            IStopDetailsViewModel stationViewModel = this.ActiveStopViewModel;
            // Acts only when the station being shown has stopped being visible according to
            // StationStatusHelper.
            if (stationViewModel?.Station != null && !this.ViewModelContext.StationStatusHelper.IsVisible(stationViewModel.Station))
            {
                await DeviceEx.InvokeOnMainThreadAsync(stationViewModel.OnHide);
                if (this.Stops.Count == 1)
                {
                    // With a single entry in Stops, leaves the screen instead of removing the
                    // station.
                    await DeviceEx.InvokeOnMainThreadAsync(() => this.ViewModelContext.NavigationService.BackAsync());
                }
                else
                {
                    await DeviceEx.InvokeOnMainThreadAsync(
                        () =>
                        {
                            // Removing a station shifts later stops down, and the Position getter
                            // re-clamps: with 3 stops at position 2, removing one makes it read 1.
                            this.AllStops.Remove(stationViewModel.Station);
                            this.OnPropertyChanged(nameof(this.Position));
                        });
                }
            }
        }

        private void InitStops() => Stops.Add(this.ViewModelContext.ViewModelFactory.StopDetailsViewModel);

        private void OnScanningStateChanged(object sender, Mobile.Contracts.ValueEventArgs<Mobile.Contracts.ScanningStates> args)
        {
            // A scanning state change can alter the details view model's title, so it is copied
            // again.
            this.Title = (this.ActiveStopViewModel as IPageHeader)?.Title;
        }
    }
}
