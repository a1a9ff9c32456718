using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    ///     This class a settings view model.
    /// </summary>
    /// <seealso cref="Pelbevio.InTouch.XForms.ViewModels.ViewModels.ConnectionAwareViewModel" />
    /// <seealso cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.ISettingsViewModel" />
    public class SettingsViewModel : ConnectionAwareViewModel, ISettingsViewModel
    {
        /// <summary>
        ///     The application version
        /// </summary>
        private string applicationVersion;

        /// <summary>
        ///     The driver full name
        /// </summary>
        private string driverFullName;

        /// <summary>
        ///     The is using dark theme
        /// </summary>
        private bool isUsingDarkTheme;

        /// <summary>
        ///     The vehicle license plate
        /// </summary>
        private string vehicleLicensePlate;

        /// <summary>
        ///     The last synchronization timestamp
        /// </summary>
        private string lastSynchronizationTimestamp;

        /// <summary>
        ///     The last location
        /// </summary>
        private string lastLocation;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsViewModel" /> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public SettingsViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            SynchronizationTriggerCommand = new CustomCommand(ExecuteSynchronizationTriggerCommand);
            ShowLastLocationCommand = new CustomCommand(ExecuteShowLastLocationCommandAsync);
            ShowPrivacyPolicyCommand = new CustomCommand(ExecuteShowPrivacyPolicyCommandAsync);
            LogOutCommand = new CustomCommand(ExecuteLogOutCommandAsync);
            Init();
        }

        /// <summary>
        ///     Gets the synchronization trigger command.
        /// </summary>
        /// <value>
        ///     The synchronization trigger command.
        /// </value>
        public ICustomCommand SynchronizationTriggerCommand { get; }

        /// <summary>
        ///     Gets the show last location command.
        /// </summary>
        /// <value>
        ///     The show last location command.
        /// </value>
        public ICustomCommand ShowLastLocationCommand { get; }

        /// <summary>
        ///     Gets the show privacy policy command.
        /// </summary>
        /// <value>
        ///     The show privacy policy command.
        /// </value>
        public ICustomCommand ShowPrivacyPolicyCommand { get; }

        /// <summary>
        ///     Gets the log out command.
        /// </summary>
        /// <value>
        ///     The log out command.
        /// </value>
        public ICustomCommand LogOutCommand { get; }

        /// <summary>
        ///     Gets the vehicle license plate.
        /// </summary>
        /// <value>
        ///     The vehicle license plate.
        /// </value>
        public string VehicleLicensePlate
        {
            get => vehicleLicensePlate;
            private set => SetValue(ref vehicleLicensePlate, value);
        }

        /// <summary>
        ///     Gets the name of the driver.
        /// </summary>
        /// <value>
        ///     The name of the driver.
        /// </value>
        public string DriverFullName
        {
            get => driverFullName;
            private set => SetValue(ref driverFullName, value);
        }

        /// <summary>
        ///     Gets the application version.
        /// </summary>
        /// <value>
        ///     The application version.
        /// </value>
        public string ApplicationVersion
        {
            get => applicationVersion;
            private set => SetValue(ref applicationVersion, value);
        }

        /// <summary>
        ///     Gets the last synchronization timestamp.
        /// </summary>
        /// <value>
        ///     The last synchronization timestamp.
        /// </value>
        public string LastSynchronizationTimestamp
        {
            get => lastSynchronizationTimestamp;
            private set => SetValue(ref lastSynchronizationTimestamp, value);
        }

        /// <summary>
        ///     Gets the last location.
        /// </summary>
        /// <value>
        ///     The last location.
        /// </value>
        public string LastLocation
        {
            get => lastLocation;
            private set => SetValue(ref lastLocation, value);
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is using dark theme.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is using dark theme; otherwise, <c>false</c>.
        /// </value>
        public bool IsUsingDarkTheme
        {
            get => isUsingDarkTheme;
            set
            {
                // The stored preference, not the field, decides whether to save and re-theme, so
                // setting the value it already holds does no work beyond the property
                // notification.
                if (AppPreferences.Get("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", false) != value)
                {
                    AppPreferences.Save("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", value);
                    ViewModelContext.ThemeUtils.ApplyTheme(value ? Theme.Dark : Theme.Light);
                }

                // The field is updated in every case, so a binding resync with an equal value
                // still notifies.
                SetValue(ref isUsingDarkTheme, value);
            }
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A second dispose call returns early so the handlers are not unsubscribed twice.
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // These handlers were attached in Init; detaching them lets the shared repository
                // and context release this view model.
                ViewModelContext.DataRepository.PropertyChanged -= OnDataRepositoryPropertyChanged;
                ViewModelContext.PositionChanged                -= OnGpsLocationChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Refresh view model as an asynchronous operation.
        /// </summary>
        protected override Task RefreshViewModelAsync()
        {
            var configuration = ViewModelContext.DataRepository.Configuration;
            var session = ViewModelContext.DataRepository.VehicleSession;
            // Until both the configuration and the vehicle session exist, nothing is refreshed and
            // earlier values stay shown.
            if (configuration == null || session == null)
            {
                return Task.CompletedTask;
            }

            // The GPS interval is registered under this view model's name as the requester.
            ViewModelContext.Gps.SetUpdateInterval(configuration.SaveLocationMessagesTimeSpan, nameof(SettingsViewModel));

            var driver = session.Driver;
            // Missing name parts count as empty and the result is trimmed; for example, a null
            // first name and "Berg" give "Berg", and two nulls give an empty string, which shows
            // the unknown driver text.
            var driverName = ((driver.FirstName ?? string.Empty) + " " + (driver.LastName ?? string.Empty)).Trim();

            DriverFullName = string.IsNullOrWhiteSpace(driverName) ? Strings.Options_Unknown_Driver : driverName;

            VehicleLicensePlate = string.IsNullOrWhiteSpace(session.Vehicle.LicenseNumber)
                                      ? Strings.Options_Unknown_Vehicle
                                      : session.Vehicle.LicenseNumber.Trim();

            return Task.CompletedTask;
        }

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        private void Init()
        {
            Title = Strings.Menu_Settings;

            // The last known location is restored from preferences so the page shows it before the
            // first GPS event arrives.
            LastLocation = AppPreferences.Get("19FDB406-49D129B8-77DF-4408-8792-09A34392CD86", string.Empty);
            // The field is set directly so construction neither re-saves the preference nor
            // re-applies the theme.
            isUsingDarkTheme = AppPreferences.Get("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", false);

            var applicationVersion = ViewModelContext.Device.ApplicationVersion;
            ApplicationVersion = string.IsNullOrWhiteSpace(applicationVersion) ? Strings.Options_VersionUnknown : applicationVersion.Trim();

            ViewModelContext.DataRepository.PropertyChanged += OnDataRepositoryPropertyChanged;
            ViewModelContext.PositionChanged                += OnGpsLocationChanged;
        }

        /// <summary>
        ///     Executes the show privacy policy command asynchronous.
        /// </summary>
        private async Task ExecuteShowPrivacyPolicyCommandAsync()
        {
            await ViewModelContext.NavigationService.OpenAsync(Strings.Options_PrivacyPolicyUrl ?? string.Empty);
        }

        /// <summary>
        ///     Executes the synchronization trigger command.
        /// </summary>
        private void ExecuteSynchronizationTriggerCommand()
        {
            ViewModelContext.DataRepositoryChangeTrigger.TriggerSynchronization();
        }

        /// <summary>
        ///     Executes the show last location command asynchronous.
        /// </summary>
        private async Task ExecuteShowLastLocationCommandAsync()
        {
            await Task.CompletedTask;
        }

        private async Task ExecuteLogOutCommandAsync()
        {
            if (await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(
                    Strings.Menu_DriverLogout,
                    Strings.Menu_DriverLogoutConfimation))
            {
                await ViewModelContext.LogOnProcess.LogOutAsync(LogOutType.Driver, System.Threading.CancellationToken.None);
                await ViewModelContext.NavigationService.VehicleLoginAsync();
            }
        }

        /// <summary>
        ///     Called when data repository property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnDataRepositoryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dt = DateTime.MinValue;
            // MinValue marks a repository that has never synchronized.
            if (dt.Equals(ViewModelContext.DataRepository.LastSynchronization))
            {
                LastSynchronizationTimestamp = Strings.Options_LastSynch_Unknown;
            }
            else
            {
                // Any repository property change rewrites the timestamp, using the general date
                // and short time format in local time.
                LastSynchronizationTimestamp = string.Format("{0:g}", ViewModelContext.DataRepository.LastSynchronization.ToLocalTime());
            }
        }

        /// <summary>
        ///     Called when system GPS location changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="positionChangedEventArgs">The <see cref="PositionChangedEventArgs" /> instance containing the event data.</param>
        private void OnGpsLocationChanged(object sender, PositionChangedEventArgs positionChangedEventArgs)
        {
            Log.Trace("++GPS location changed");
            // A fix is used only when it has a position with both coordinates valid; otherwise the
            // stored value is removed so a stale position is not restored later.
            if (positionChangedEventArgs.Position != null &&
                positionChangedEventArgs.Position.LongitudeValid &&
                positionChangedEventArgs.Position.LatitudeValid)
            {
                // Coordinates keep one to five decimals; for example, 52.1 stays "52.1", while
                // 52.123456 becomes "52.12346".
                var newLocation = string.Format(
                    "{0:0.0####}, {1:0.0####} ({2:g})",
                    positionChangedEventArgs.Position.Latitude,
                    positionChangedEventArgs.Position.Longitude,
                    positionChangedEventArgs.Position.Time.ToLocalTime());

                AppPreferences.Save("19FDB406-49D129B8-77DF-4408-8792-09A34392CD86", newLocation);
                LastLocation = newLocation;
            }
            else
            {
                AppPreferences.Remove("19FDB406-49D129B8-77DF-4408-8792-09A34392CD86");
                LastLocation = Strings.Options_LastGps_Invalid;
            }

            Log.Trace("--GPS location changed");
        }
    }
}
