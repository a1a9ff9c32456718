using Pelbevio.Mobile.Common.Business;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using System;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
    /// <summary> The M4A options presenter. </summary>
    public class M4AOptionsPresenter : M4APresenter
    {
        /// <summary> The options interaction. </summary>
        private readonly IOptionsInteraction optionsInteraction;

        /// <summary> The internet communication. </summary>
        private IInternetCommunication internetCommunication;

        /// <summary> The gps. </summary>
        private IGps gps;

        /// <summary>
        /// Initializes a new instance of the <see cref="M4AOptionsPresenter"/> class.
        /// </summary>
        /// <param name="interaction"> The corresponding interaction. </param>
        /// <param name="serviceProvider"> The service provider. </param>
        public M4AOptionsPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
            : base(interaction, serviceProvider)
        {
            this.optionsInteraction = interaction.GetSubInteraction<IOptionsInteraction>();

            this.BindService<IInternetCommunication>();
            this.BindService<IGps>();
        }

        /// <summary> Dispose the object instance. </summary>
        /// <param name="disposing"> True if is called from dispose, otherwise from destructor. </param>
        protected override void Dispose(bool disposing)
        {
            this.UnbindService(this.internetCommunication);
            this.UnbindService(this.gps);
        }

        /// <summary> Action when service is disconnected. </summary>
        /// <param name="serviceType"> Type of the service. </param>
        /// <param name="service"> The service. </param>
        protected override void OnServiceDisconnect(Type serviceType, object service)
        {
            // Unlike the message presenter, these checks do not test the service for null, so a
            // connect with a null instance would fail on the event subscription.
            if (typeof(IInternetCommunication) == serviceType)
            {
                this.internetCommunication.SynchronizationOccurred -= this.InternetCommunicationSynchronizationOccurred;
                this.internetCommunication = null;
            }
            else if (typeof(IGps) == serviceType)
            {
                this.gps.LocationChanged -= this.GpsLocationChanged;
                this.gps = null;
            }
        }

        /// <summary> Action when service is connected. </summary>
        /// <param name="serviceType"> Type of the service. </param>
        /// <param name="service"> The service. </param>
        protected override void OnServiceConnect(Type serviceType, object service)
        {
            if (typeof(IInternetCommunication) == serviceType)
            {
                this.internetCommunication = (IInternetCommunication)service;
                this.internetCommunication.SynchronizationOccurred += this.InternetCommunicationSynchronizationOccurred;
                // Runs the handler once on connect so driver, vehicle and last sync time appear
                // without waiting for a synchronization.
                this.InternetCommunicationSynchronizationOccurred(null, EventArgs.Empty);
            }
            else if (typeof(IGps) == serviceType)
            {
                this.gps = (IGps)service;
                this.gps.LocationChanged += this.GpsLocationChanged;

                // The current position is pushed at once only when one is known; otherwise the
                // view waits for the first LocationChanged event.
                var pos = this.gps.Location;
                if (pos != null)
                {
                    this.GpsLocationChanged(null, new LocationChangedEventArgs(pos));
                }
            }
        }

        /// <summary>
        /// Updates the gsp information.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void GpsLocationChanged(object sender, LocationChangedEventArgs e)
        {
            // GPS events may come from a background thread, so the view is updated only through
            // RunOnUiThread.
            this.RunOnUiThread(() => this.optionsInteraction.ShowGpsInformation(e.Position));
        }

        /// <summary>
        /// Updates the driver and vehicle information.
        ///
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void InternetCommunicationSynchronizationOccurred(object sender, EventArgs e)
        {
            var vehicleSession = this.internetCommunication.GetVehicleSession();

            if (vehicleSession != null)
            {
                var driver = vehicleSession.Driver;
                var vehicle = vehicleSession.Vehicle;

                // Nothing is shown until both driver and vehicle are known; a partial session
                // leaves the previous display in place.
                if (driver != null && vehicle != null)
                {
                    // For example, first name "Ann" and last name "Berg" give "Ann Berg"; a null
                    // part leaves just the other name and the space.
                    var driverName = string.Format("{0} {1}", driver.FirstName, driver.LastName);
                    var vehicleNumber = vehicle.LicenseNumber;

                    // LastSynchronization is read here, together with the session data read above.
                    var lastSynchronization = this.internetCommunication.LastSynchronization;
                    this.RunOnUiThread(() => this.optionsInteraction.ShowInformation(driverName, vehicleNumber, string.Empty, lastSynchronization));
                }
            }
        }
    }
}
