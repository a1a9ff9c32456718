using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using static Pelbevio.Mobile.Contracts.GpsState;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// A view model that listens to update connection state changes and new data from the repository.
    /// </summary>
    public abstract class ConnectionAwareViewModel : ViewModelBase
    {
        /// <summary>
        /// The trigger for the DataRepository.DataRefreshed event.
        /// </summary>
        private string dataRepositoryRefreshedTrigger;

        /// <summary>
        /// Refreshes the data of the view model.
        /// </summary>
        /// <returns>A task.</returns>
        protected abstract Task RefreshViewModelAsync();

        private string DataRepositoryRefreshedTrigger
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.dataRepositoryRefreshedTrigger))
                {
                    // The trigger key is built from the concrete type name, so all instances of
                    // the same view model type share one refresh flag.
                    this.dataRepositoryRefreshedTrigger = this.GetType().Name + "_DataRepositoryRefreshedTrigger";
                }

                return this.dataRepositoryRefreshedTrigger;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionAwareViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        protected ConnectionAwareViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.Init();

            // Raised at construction so the first show after creation refreshes once, even if no
            // data event has come in yet.
            RefreshTrigger.Raise(this.DataRepositoryRefreshedTrigger);
        }

        /// <inheritdoc />
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Consuming after an update drops the pending refresh, since the update has just
            // loaded the data.
            RefreshTrigger.Consume(this.DataRepositoryRefreshedTrigger);
        }

        /// <inheritdoc />
        public override void BatchCommit()
        {
            base.BatchCommit();
            this.RaiseRefresh();
        }

        /// <inheritdoc />
        public override void OnShow()
        {
            // Repeated show calls are ignored so the subtitle update and refresh run once per real
            // transition to visible.
            if (this.IsVisible)
            {
                return;
            }

            base.OnShow();
            this.UpdateSubtitle();
            this.RaiseRefresh();
        }

        /// <inheritdoc />
        public override void OnHide()
        {
            if (!this.IsVisible)
            {
                return;
            }

            base.OnHide();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object and optionally disposes managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribing here keeps the shared event sources from holding this view model
                // after disposal.
                this.ViewModelContext.DataRepository.DataRefreshed -= this.OnDataRefreshed;
                this.ViewModelContext.NetworkState.ConnectivityStateChanged -= this.OnConnectivityStateChanged;
                this.ViewModelContext.Gps.GpsStateChanged -= this.OnGpsStateChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Init()
        {
            // Subscribes through the context; the matching unsubscribes in Dispose go through the
            // repository, network state and GPS objects directly.
            this.ViewModelContext.DataRefreshed += this.OnDataRefreshed;
            this.ViewModelContext.ConnectivityStateChanged += this.OnConnectivityStateChanged;
            this.ViewModelContext.GpsStateChanged += this.OnGpsStateChanged;
        }

        /// <summary>
        /// Is called when the server has refreshed the data. Refreshes this view model is it is visible
        /// if data has been refreshed.
        /// </summary>
        /// <param name="sender">The one who has raised the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnDataRefreshed(object sender, SynchronizationEventArgs eventArgs)
        {
            Log.Debug($"New data {eventArgs.NewData}");
            // Events without new data do nothing, so a sync that brought nothing does not reload
            // the screen.
            if (eventArgs.NewData)
            {
                // Raise and consume right away, so as not to double raise in extreme multithreaded situations (i.e., here and on show).
                RefreshTrigger.Raise(this.DataRepositoryRefreshedTrigger);
                this.RaiseRefresh();
            }
        }

        /// <summary>
        /// Refreshes the view model if it has been raised eagerly and it has not been refreshed.
        /// </summary>
        private void RaiseRefresh()
        {
            DeviceEx.InvokeInBackgroundAsync(
                async () =>
                {
                    // A raised trigger stays pending while the view is hidden or batching, so the
                    // refresh happens on the next show or batch commit instead of being lost.
                    if (!RefreshTrigger.WasRaised(this.DataRepositoryRefreshedTrigger)
                        || !this.IsVisible
                        || this.IsBatching)
                    {
                        return;
                    }

                    // The trigger is consumed before the await so a second refresh request during
                    // the reload does not run the reload again.
                    RefreshTrigger.Consume(this.DataRepositoryRefreshedTrigger);
                    await this.RefreshViewModelAsync();
                });
        }

        /// <summary>
        /// Is called when the connectivity state has changed. Sets the subtitle accordingly.
        /// </summary>
        /// <param name="sender">The one who has raised the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnConnectivityStateChanged(object sender, ConnectivityStateChangedEventArgs eventArgs)
        {
            Log.Trace("++Connectivity state changed");
            this.UpdateSubtitle();
            Log.Trace("--Connectivity state changed");
        }

        /// <summary>
        /// Is called when the GPS state is changed, so
        /// the subtitle gets updated if needed.
        /// </summary>
        /// <param name="sender">The one who has raised the event.</param>
        /// <param name="gpsStateChangedEventArgs">The event arguments.</param>
        private void OnGpsStateChanged(object sender, GpsStateChangedEventArgs gpsStateChangedEventArgs)
        {
            Log.Trace("++GPS state changed");
            this.UpdateSubtitle();
            Log.Trace("--GPS state changed");
        }

        /// <summary>
        /// Updates the subtitle according to states of GPS and internet connection.
        /// </summary>
        private void UpdateSubtitle()
        {
            IInTouchConfiguration configuration = this.ViewModelContext.DataRepository.Configuration;

            // Without configuration the GPS standby rule cannot be read, so the subtitle stays as
            // it was.
            if (configuration == null || !this.IsVisible || this.IsBatching)
            {
                return;
            }

            var gpsState = this.ViewModelContext.Gps.GpsState;
            var isGpsInTime = gpsState == GpsInTime;
            var isInternetCommunicationAvailable = !this.ViewModelContext.NetworkState.IsOffline;

            Log.Debug($"UpdateSubtitle gpsState {gpsState} isInternetCommunicationAvailable {isInternetCommunicationAvailable}");

            var subtitle = string.Empty;

            if (!isGpsInTime)
            {
                // When GPS is switched off in standby by configuration, the powered-down state is
                // expected and shows no warning.
                if (!configuration.AutomaticallyDeactiveGpsPositionInStandby
                    || this.ViewModelContext.Gps.GpsState != GpsPower)
                {
                    subtitle = isInternetCommunicationAvailable
                        ? Strings.Connection_Error_No_GPS
                        : Strings.Connection_Error_No_GPS_No_Data;
                }
            }
            else
            {
                // With GPS in time only missing data is reported; with both fine the subtitle is
                // cleared.
                subtitle = isInternetCommunicationAvailable
                    ? string.Empty
                    : Strings.Connection_Error_No_Data;
            }

            this.Subtitle = subtitle;
        }
    }
}
