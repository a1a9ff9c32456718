/*
 * Drives the main menu screen. It shows or hides the driving-periods indicator and its icon,
 * decides from the loaded configuration which tabs exist, checks location permission while
 * visible, and opens a login checklist until a start-up marker is saved. OnShow subscribes to
 * driving-state and GPS-state events and OnHide unsubscribes; both are guarded by IsVisible so
 * repeated calls neither double-subscribe nor double-unsubscribe. RefreshViewModelAsync sets
 * AreDrivingPeriodsVisible, which also rebuilds the icon, then updates the tabs and, on the main
 * thread, re-evaluates the driving-status command and may run the login checklist. Location checks
 * can be started both by OnShow and by GPS events, so one semaphore makes them run one at a time.
 */
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Common;
using System;
using System.Linq;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Xamarin.Forms;
using XUtils = Pelbevio.InTouch.XForms.Utils.Extensions;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public partial class MainMenuViewModel : ConnectionAwareViewModel, IMainMenuViewModel
    {
        /// <summary>
        /// Preference keys whose presence alone is tested; once a key is saved, the disclosure
        /// alert or the login checklist is no longer triggered from this class.
        /// </summary>
        private const string AlreadyAskedForGeneralBackgroundLocationAccessKey = "19FDB406-DBEC1B5D-22AB-4593-A280-533158EF3F92";
        private const string LoginChecklistCheckAtAppStartStorageKey = "19FDB406-9DF3C8EF-F21B-4A26-97AD-7D3DD0DF3F51";

        /// <summary>
        /// Initial count 1 makes this a mutex for CheckLocationPermission, so overlapping GPS
        /// events and OnShow show their permission dialogs one after another instead of stacking
        /// alerts.
        /// </summary>
        private readonly SemaphoreSlim gpsCheckLocker = new SemaphoreSlim(1);

        /// <summary>
        /// Starts true, so the driving-status command can execute until the first refresh reads the
        /// configuration.
        /// </summary>
        private bool areDrivingPeriodsVisible = true;
        private ImageSource drivingStateIcon;
        private bool isDocumentsTab;
        private bool isScanningTab;

        public MainMenuViewModel(IViewModelContext viewModelContext)
                : base(viewModelContext)
        {
            // Creates ShowDrivingStatusCommand, which RefreshViewModelAsync uses without a null check.
            Init();
        }

        public ICustomCommand ShowDrivingStatusCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether are driving periods visible.
        /// </summary>
        public bool AreDrivingPeriodsVisible
        {
            get => areDrivingPeriodsVisible;
            private set
            {
                SetValue(ref areDrivingPeriodsVisible, value);
                // Runs on every assignment, so the icon always follows visibility: when periods
                // are hidden, RefreshDrivingStateIcon leaves its key null and the icon becomes
                // null.
                RefreshDrivingStateIcon();
            }
        }

        /// <summary>
        /// Gets the driving state icon.
        /// </summary>
        public ImageSource DrivingStateIcon
        {
            get => drivingStateIcon;
            private set => SetValue(ref drivingStateIcon, value);
        }

        /// <summary>
        /// Gets a value indicating whether is documents tab.
        /// </summary>
        public bool IsDocumentsTab
        {
            get => isDocumentsTab;
            private set => SetValue(ref isDocumentsTab, value);
        }

        public bool IsScanningTab
        {
            get => isScanningTab;
            private set => SetValue(ref isScanningTab, value);
        }

        public void ShowScanningTab()
        {
            // The returned task is not awaited, so this method returns before navigation finishes.
            ViewModelContext.NavigationService.ShowScanningTabAsync();
        }

        public override void OnShow()
        {
            // Without this guard a second OnShow would attach both handlers again and every event
            // would be handled twice.
            if (IsVisible)
            {
                return;
            }

            base.OnShow();

            ViewModelContext.DrivingStatus.DrivingStateChanged += OnDrivingStateChanged;
            ViewModelContext.Gps.GpsStateChanged += CheckLocationPermission;

            // Runs once immediately so the check does not wait for the first GPS state change.
            CheckLocationPermission();
        }

        public override void OnHide()
        {
            // Mirrors OnShow: only a view model that subscribed removes its handlers.
            if (!IsVisible)
            {
                return;
            }

            ViewModelContext.DrivingStatus.DrivingStateChanged -= OnDrivingStateChanged;
            ViewModelContext.Gps.GpsStateChanged -= CheckLocationPermission;
            base.OnHide();
        }

        protected override async Task RefreshViewModelAsync()
        {
            // True only when a configuration exists and HideDrivingPeriods is false. With no
            // configuration the left side is null, and null == false is false, so periods stay
            // hidden until configuration is loaded.
            AreDrivingPeriodsVisible = ViewModelContext.DataRepository.Configuration?.HideDrivingPeriods == false;

            RefreshTabs();

            // we have to do this after the tab has been layouted
            await XUtils.DeviceEx.InvokeOnMainThreadAsync(
                async () =>
                {
                    // Re-queries CanShowDrivingStatus, because AreDrivingPeriodsVisible may have
                    // just changed above.
                    ShowDrivingStatusCommand.ChangeCanExecute();

                    // start trigger actions
                    if (CheckTriggerConditionForLoginChecklist())
                    {
                        await VerifyLoginChecklistAsync();
                    }

                    // start trigger actions end
                });
        }

        /// <summary>
        /// The event arguments are ignored; the icon reads the current state from DrivingStatus
        /// itself.
        /// </summary>
        private void OnDrivingStateChanged(object sender, DrivingStateEventArgs drivingStateEventArgs)
        {
            RefreshDrivingStateIcon();
        }

        private void RefreshTabs()
        {
            IInTouchConfiguration configuration = ViewModelContext.DataRepository.Configuration;

            // With no configuration both tab flags keep their previous values.
            if (configuration == null)
            {
                return;
            }

            // Example: zero general checklist numbers and a null LinksCommon give false || (null
            // == true), which is false, so the documents tab is hidden.
            IsDocumentsTab = configuration.GeneralChecklistsNumbers.Length > 0
                    || configuration.LinksCommon?.Any() == true;

            // Both the SSCC feature flag and at least one camera scanner are needed; the flag is
            // checked first, so the scanner manager is only queried when the feature is on.
            IsScanningTab = configuration.SsccConfigurationActive
                    && ViewModelContext.BarcodeScannerManager.GetScanners(ScannerTypes.Camera).Any();
        }

        /// <summary>
        /// Refreshes the driving state icon.
        /// </summary>
        private void RefreshDrivingStateIcon()
        {
            string resKey = null;

            // When periods are hidden the key stays null, which yields a null icon below.
            if (AreDrivingPeriodsVisible)
            {
                switch (ViewModelContext.DrivingStatus.CurrentDrivingState)
                {
                    case DrivingState.Drive:
                        resKey = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-drive.svg";
                        break;

                    case DrivingState.Work:
                        resKey = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-work.svg";
                        break;

                    case DrivingState.Break:
                        resKey = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-break.svg";
                        break;

                    // Any state other than Drive, Work or Break shows the availability icon.
                    default:
                        resKey = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-availability.svg";
                        break;
                }
            }

            // Only a non-blank key is resolved through the GetResource extension; the hidden case
            // maps to null.
            DrivingStateIcon = !string.IsNullOrWhiteSpace(resKey) ? resKey.GetResource() : null;
        }

        /// <summary>
        /// Async void with optional parameters so it can be called directly from OnShow and also
        /// serve as the GpsStateChanged handler. Exceptions are logged instead of reaching the
        /// event source. Nothing is shown when always-on location permission is already granted.
        /// </summary>
        private async void CheckLocationPermission(object sender = null, GpsStateChangedEventArgs gpsStateChangedEventArgs = null)
        {
            try
            {
                // A second caller waits here and then re-tests permission, so it sees any grant
                // made during the first check.
                await gpsCheckLocker.WaitAsync();

                if (!await Permissions.IsLocationAlwaysPermissionGrantedAsync())
                {
                    // Starup alert for background location access
                    if (!AppPreferences.ContainsKey(AlreadyAskedForGeneralBackgroundLocationAccessKey))
                    {
                        // The disclosure alert runs on the main thread and is awaited, so the
                        // permission request below starts only after the alert completes.
                        await XUtils.DeviceEx.InvokeOnMainThreadAsync(
                                () => ViewModelContext.NavigationService.DisplayMessageAlertAsync(
                                        Strings.Notification_Permission_Title,
                                        Strings.Notification_Disclosure_Permission_Location));

                        // Saved whether or not permission is later granted, so this disclosure
                        // appears once even if permission stays denied.
                        AppPreferences.Save(AlreadyAskedForGeneralBackgroundLocationAccessKey, true);
                    }

                    if (await Permissions.IsLocationPermissionGrantedAsync(
                                request: true,
                                () => ViewModelContext.NavigationService.DisplayMessageAlertAsync(
                                        Strings.Notification_Permission_Title,
                                        Strings.Notification_Permission_Location,
                                        Strings.Alert_Settings,
                                        Strings.Dialog_Ok)))
                    {
                        // A positive result restarts GPS so that it runs with the newly granted
                        // permission.
                        ViewModelContext.Gps.Restart();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Exception occurred", e);
            }
            finally
            {
                gpsCheckLocker.Release();
            }
        }

        /// <summary>
        /// Verifies the login checklist.
        /// </summary>
        /// <returns>Task of action completion</returns>
        private async Task VerifyLoginChecklistAsync()
        {
            IInTouchConfiguration configuration = ViewModelContext.DataRepository.Configuration;
            if (configuration == null)
            {
                return;
            }

            // Zero or a negative number means no login checklist is configured.
            long checklistNumber = configuration.LoginChecklistNumber;
            if (checklistNumber > 0)
            {
                // A number that matches no checklist is skipped without any message.
                IChecklist loginChecklist = configuration.GetChecklistByNumber(checklistNumber);
                if (loginChecklist != null)
                {
                    // Waits until the checklist screen returns the storage holding the user's
                    // answers.
                    IChecklistStorage loginChecklistStorage = await ViewModelContext.NavigationService.ShowChecklistAsync(loginChecklist);

                    // Only a valid and confirmed checklist is sent and marks the start-up check as
                    // done, before it is sent: a refresh while it is sent does not show it again.
                    if (loginChecklistStorage.Valid && loginChecklistStorage.Confirmed)
                    {
                        AppPreferences.Save(LoginChecklistCheckAtAppStartStorageKey, DateTime.UtcNow);
                        await ViewModelContext.CheckListHelper.SendChecklistAsync(loginChecklistStorage, null, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Requires a loaded configuration and a marker that has never been saved. A cancelled or
        /// invalid checklist leaves the marker absent, so the checklist is offered again on the
        /// next refresh.
        /// </summary>
        private bool CheckTriggerConditionForLoginChecklist()
        {
            return ViewModelContext.DataRepository.Configuration != null
                    && !AppPreferences.ContainsKey(LoginChecklistCheckAtAppStartStorageKey);
        }

        /// <summary>
        /// The dialog itself is shown by whoever listens to the driving status' dialog request.
        /// </summary>
        private void Init()
        {
            // The CanExecute predicate is CanShowDrivingStatus; RefreshViewModelAsync calls
            // ChangeCanExecute so the predicate is evaluated again after visibility changes.
            ShowDrivingStatusCommand = new CustomCommand(() => ViewModelContext.DrivingStatus.RequestDrivingStateDialog(), CanShowDrivingStatus);
        }

        private bool CanShowDrivingStatus()
        {
            return AreDrivingPeriodsVisible;
        }
    }
}
