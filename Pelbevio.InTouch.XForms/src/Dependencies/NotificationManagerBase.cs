/*
 * Turns app events into what the user sees and hears about. Tours and messages become
 * NotificationData records handed to a platform subclass as system notifications. Geofence and
 * barcode results become SnackbarData shown as snackbars. Data and GPS loss are shown or dismissed
 * under fixed IDs. Navigation is resolved from SoloDependencyProvider.Scope on each use and run on
 * the main thread through DeviceEx, and the five abstract hooks at the end are what a platform
 * subclass supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Formatting;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Xamarin.Forms;
using AppLinkUriBuilder = Pelbevio.InTouch.DataAccess.Communication.AppLinkUriBuilder;

namespace Pelbevio.InTouch.XForms.Dependencies
{
    public abstract class NotificationManagerBase : INotificationManager
    {
        /// <summary>
        /// The same ID is used to show and to dismiss each loss alert, so the subclass can find and
        /// remove the notification it showed earlier.
        /// </summary>
        private const string DataLossId = nameof(DataLossId);
        private const string GpsLossId = nameof(GpsLossId);
        protected static readonly Mobile.Contracts.Logger.ILog Log = LogManager.GetLogger(typeof(NotificationManagerBase));

        /// <summary>
        /// Mutable, so a caller can set defaults first and let a switch fill in the message, colour
        /// and optional action afterwards.
        /// </summary>
        protected internal class SnackbarData
        {
            public string Message { get; set; }
            public string ActionText { get; set; }
            public Color BackgroundColor { get; set; }

            /// <summary>
            /// Left null by the kinds that set no action.
            /// </summary>
            public Action? ActionPressed { get; set; }

            /// <summary>
            /// Both producers in this class set four seconds.
            /// </summary>
            public TimeSpan Timeout { get; set; }
        }

        /// <summary>
        /// Immutable notification record; Id is the tour Id, the message Guid, or one of the fixed
        /// loss IDs.
        /// </summary>
        protected class NotificationData
        {
            public NotificationData(string id, string title, string body, Uri notificationUri, NotificationKind kind)
            {
                Id = id;
                Title = title;
                Body = body;
                NotificationUri = notificationUri;
                Kind = kind;
            }

            public string Id { get; }

            public string Title { get; }

            public string Body { get; }

            public Uri NotificationUri { get; }

            public NotificationKind Kind { get; }
        }

        protected enum NotificationKind
        {
            Tour,
            Message,
            Alert
        }

        /// <summary>
        /// Sets the badge before building notifications. Tour notifications come first, then
        /// messages whose text is not null or whitespace; a null message is skipped through the
        /// null-conditional check. The list is built before the hook is awaited.
        /// </summary>
        public async Task NotifyAsync(IEnumerable<ITour> tours, IEnumerable<IMessage> messages, int badgeValue)
        {
            Log.Debug($"Notify {badgeValue}");
            UpdateApplicationBadge(badgeValue);
            await UpdateNotificationsAsync(tours.Select(NotifyTour).Concat(messages.Where(m => !string.IsNullOrWhiteSpace(m?.Text)).Select(NotifyMessage)).ToList());
        }

        /// <summary>
        /// Both known kinds show a green snackbar; any other value throws before anything is shown.
        /// Unlike BarcodeNotification, the snackbar is shown on the calling thread.
        /// </summary>
        public void NotifyGeofence(GeofenceActionKind kind)
        {
            Log.Debug($"Geofencenotification kind {kind}");
            SnackbarData notification = new SnackbarData
            {
                ActionText = AppResources.Properties.Strings.Notification_Geofence_Show,
                Timeout = TimeSpan.FromSeconds(4)
            };

            switch (kind)
            {
                case GeofenceActionKind.Arrival:
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Geofence_Arrival);
                    notification.BackgroundColor = Color.Green;
                    break;

                case GeofenceActionKind.Departure:
                    notification.Message = AppResources.Properties.Strings.Notification_Geofence_Departure;
                    notification.BackgroundColor = Color.Green;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
            }

            ShowSnackbar(notification);
        }

        /// <summary>
        /// Each case picks a colour and message, and some attach a tap action. Found and
        /// StationNotStarted return without any snackbar when sscc is null. MasterLabelConfigured
        /// also opens the master label page alongside the snackbar. Any kind not listed shows the
        /// red "invalid" message.
        /// </summary>
        public void BarcodeNotification(BarcodeNotificationKind kind, string code, ISscc? sscc)
        {
            Log.Debug($"BarcodeNotification kind {kind} code {code} sscc {sscc?.Code}");
            var notification = new SnackbarData
            {
                ActionText = AppResources.Properties.Strings.Notification_Barcode_Show,
                Timeout = TimeSpan.FromSeconds(4)
            };

            switch (kind)
            {
                case BarcodeNotificationKind.NotFound:
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_NotFound, code);
                    notification.BackgroundColor = Color.Red;
                    break;

                case BarcodeNotificationKind.NoActiveTour:
                    notification.Message = AppResources.Properties.Strings.Notification_Barcode_NoActiveTour;
                    notification.BackgroundColor = Color.Red;
                    break;

                case BarcodeNotificationKind.Found:
                    notification.BackgroundColor = Color.Green;
                    // The lambda captures sscc; ShowConnectedStation checks sscc and its station
                    // for null again when tapped.
                    notification.ActionPressed = () => ShowConnectedStation(sscc);

                    if (sscc is not null)
                    {
                        IStation station = sscc.Position.Station;
                        // Format arguments are the code, a loading or unloading label chosen by
                        // station type, the station caption and the city.
                        notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_Found, code, station.Type == StationType.Loading ? AppResources.Properties.Strings.Notification_Barcode_LoadinStation : AppResources.Properties.Strings.Notification_Barcode_UnloadinStation, station.Caption, station.City);
                    }
                    else
                    {
                        Log.Error("BarcodeNotification BarcodeNotificationKind.Found code " + code + " without sscc");
                        return;
                    }

                    break;

                case BarcodeNotificationKind.StationNotStarted:
                    notification.BackgroundColor = Color.Red;

                    if (sscc is not null)
                    {
                        IStation station = sscc.Position.Station;
                        notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_StationNotStarted, code, station.Type == StationType.Loading ? AppResources.Properties.Strings.Notification_Barcode_LoadinStation : AppResources.Properties.Strings.Notification_Barcode_UnloadinStation, station.Caption, station.City);
                    }
                    else
                    {
                        Log.Error("BarcodeNotification BarcodeNotificationKind.Found code " + code + " without sscc");
                        return;
                    }

                    break;

                case BarcodeNotificationKind.NotConfigured:
                    notification.BackgroundColor = Color.Red;
                    notification.Message = AppResources.Properties.Strings.Notification_Barcode_NoConfiguration;
                    break;

                case BarcodeNotificationKind.DuplicateScanned:
                    notification.ActionPressed = () => ShowConnectedStation(sscc);
                    notification.BackgroundColor = Color.Black;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_AlreadyScanned, code);
                    break;

                case BarcodeNotificationKind.Embedded:
                    notification.ActionPressed = NavigateBackToStation;
                    notification.BackgroundColor = Color.Green;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_Added, code);
                    break;
                case BarcodeNotificationKind.EmbeddedDuplicate:
                    notification.ActionPressed = NavigateBackToStation;
                    notification.BackgroundColor = Color.Black;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_AlreadyAdded, code);
                    break;
                case BarcodeNotificationKind.NotLinked:
                    notification.BackgroundColor = Color.Red;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_NoStation, code);
                    break;
                case BarcodeNotificationKind.MasterLabelNotConfigured:
                    notification.BackgroundColor = Color.Red;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_NoMasterLabel, code);
                    break;
                case BarcodeNotificationKind.MasterLabelConfigured:
                    notification.BackgroundColor = Color.Green;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_MasterLabel, code);
                    // If no scope exists or nothing resolves, only the snackbar is shown.
                    INavigationService? navigationService = SoloDependencyProvider.Scope?.Resolve<INavigationService>();
                    if (navigationService is not null)
                    {
                        // The returned task is not awaited, so the page opens after this method
                        // has moved on.
                        DeviceEx.InvokeOnMainThreadAsync(async () => await navigationService.ShowMasterLabelPageAsync(code));
                    }

                    break;

                case BarcodeNotificationKind.MasterLabelAlreadyConfiugred:
                    notification.BackgroundColor = Color.Green;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_MasterLabel, code);
                    break;

                default:
                    notification.BackgroundColor = Color.Red;
                    notification.Message = string.Format(AppResources.Properties.Strings.Notification_Barcode_Invalid, code);
                    break;
            }

            // Runs on the main thread and is not awaited, so the method can return before the
            // snackbar appears.
            DeviceEx.InvokeOnMainThreadAsync(() => ShowSnackbar(notification));
        }

        /// <summary>
        /// True shows the alert with the timestamp formatted into its body; false dismisses it by
        /// DataLossId.
        /// </summary>
        public async Task NotifyDataConnectionLossAsync(bool showDismiss, DateTime timestamp)
        {
            Log.Debug($"NotifyDataConnectionLoss showDismiss {showDismiss} timestamp {timestamp}");
            if (showDismiss)
            {
                await ShowNotificationAsync(NotifyDataLoss(timestamp));
            }
            else
            {
                DissmissNotification(DataLossId);
            }
        }

        /// <summary>
        /// Same pattern as data loss, paired through GpsLossId.
        /// </summary>
        public async Task NotifyGpsReceptionLossAsync(bool showDismiss, DateTime timestamp)
        {
            Log.Debug($"NotifyGpsReceptionLoss showDismiss {showDismiss} timestamp {timestamp}");
            if (showDismiss)
            {
                await ShowNotificationAsync(NotifyGpsLoss(timestamp));
            }
            else
            {
                DissmissNotification(GpsLossId);
            }
        }

        /// <summary>
        /// Returns true without any UI when the status needs no checklist (checklist number 0 or
        /// less) or no navigation service is available. Otherwise it returns true only when the
        /// checklist page returns a result that is both confirmed and valid; a null result gives
        /// false.
        /// </summary>
        public async Task<bool> CheckSsccChecklistAsync(ISscc sscc, int ssccStatusNumber)
        {
            if (sscc.GetChecklistNumber(ssccStatusNumber) > 0)
            {
                INavigationService? navigationService = SoloDependencyProvider.Scope?.Resolve<INavigationService>();
                if (navigationService is not null)
                {
                    return await DeviceEx.InvokeOnMainThreadAsync(async () =>
                    {
                        InTouch.Contracts.DataAccess.IChecklistStorage? result = await navigationService.ShowChecklistAsync(sscc,
                            ssccStatusNumber);
                        return result != null && result.Confirmed && result.Valid;
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless sscc, its position and its station are all present; the station and
        /// code are then passed to the navigation service on the main thread without awaiting.
        /// </summary>
        private void ShowConnectedStation(ISscc? sscc)
        {
            if (sscc?.Position?.Station is null)
            {
                return;
            }

            INavigationService? navigationService = SoloDependencyProvider.Scope?.Resolve<INavigationService>();
            if (navigationService is not null)
            {
                DeviceEx.InvokeOnMainThreadAsync(async () => await navigationService.StopWithSsccAsync(sscc.Position.Station, sscc.Code));
            }
        }

        /// <summary>
        /// Used as the tap action for embedded barcode results; it silently does nothing without a
        /// navigation service.
        /// </summary>
        private void NavigateBackToStation()
        {
            INavigationService? navigationService = SoloDependencyProvider.Scope?.Resolve<INavigationService>();
            if (navigationService is not null)
            {
                DeviceEx.InvokeOnMainThreadAsync(async () => await navigationService.BackAsync());
            }
        }

        private NotificationData NotifyMessage(IMessage message)
        {
            Log.Debug($"Show notification for message with GUID {message.Guid}, text={message.Text}.");
            // The message GUID string becomes the notification ID. The text is trimmed; when
            // called from NotifyAsync it is already known to be non-blank.
            return new NotificationData(message.Guid.ToString(), Strings.Notification_MessageTitle, message.Text.Trim(),
                AppLinkUriBuilder.BuildMessagesLink(true), NotificationKind.Message);
        }

        /// <summary>
        /// The timestamp goes into the body; the link opens settings.
        /// </summary>
        private NotificationData NotifyDataLoss(DateTime timestamp)
        {
            Log.Debug("Show data loss notification.");
            string body = string.Format(Strings.Connection_Error_No_Data_Since_Format, timestamp);
            return new NotificationData(DataLossId, Strings.Connection_Error_No_Data, body,
                AppLinkUriBuilder.BuildSettingsLink(true), NotificationKind.Alert);
        }

        private NotificationData NotifyGpsLoss(DateTime timestamp)
        {
            Log.Debug("Show data loss notification.");
            string body = string.Format(Strings.Connection_Error_No_GPS_Since_Format, timestamp);
            return new NotificationData(GpsLossId, Strings.Connection_Error_No_GPS, body,
                AppLinkUriBuilder.BuildSettingsLink(true), NotificationKind.Alert);
        }

        /// <summary>
        /// Status picks the title and link; any status other than NewTour, Cancelled, Changed or
        /// Default gives null. The body starts as the title. It becomes the "from" text when a
        /// first station and a planned start exist, and the "to" text is appended only in that
        /// case. For example, with stations A and B and only a planned start, the body names A's
        /// city and the start time, and B is not used.
        /// </summary>
        private NotificationData? NotifyTour(ITour tour)
        {
            string id = tour.Id.ToString();
            string title;
            Uri notificationUri;
            switch (tour.Status)
            {
                case TourStatus.NewTour:
                    title = AppResources.Properties.Strings.Notification_TourNew;
                    notificationUri = AppLinkUriBuilder.BuildTourStopsLink(tour.Id, TourStatus.NewTour, true);
                    break;

                case TourStatus.Cancelled:
                    title = AppResources.Properties.Strings.Notification_TourDeleted;
                    notificationUri = AppLinkUriBuilder.BuildToursListLink(true);
                    break;

                case TourStatus.Changed:
                case TourStatus.Default:
                    title = AppResources.Properties.Strings.Notification_TourChanged;
                    notificationUri = AppLinkUriBuilder.BuildTourStopsLink(tour.Id, TourStatus.NewTour, true);
                    break;
                default:
                    return null;
            }

            // A null station list becomes empty, so first and last are null and the body stays the
            // title. First and last are taken from all stations, whatever their type.
            var loadStations = tour.Stations?.ToList() ?? new List<IStation>();
            IStation? firstLoadStation = loadStations.FirstOrDefault();
            IStation? lastLoadStation = loadStations.LastOrDefault();
            DateTime? loadingPlannedFrom = tour.LocalPlannedFrom;
            DateTime? loadingPlannedTo = tour.LocalPlannedTo;
            string body = title;
            if (firstLoadStation != null && loadingPlannedFrom.HasValue)
            {
                body = string.Format(AppResources.Properties.Strings.Notification_TourDetailsFrom, firstLoadStation.City, loadingPlannedFrom.Value.ToString(CustomFormats.ShortDateTimeFormat));

                if (lastLoadStation != null && loadingPlannedTo.HasValue)
                {
                    body += " " + string.Format(AppResources.Properties.Strings.Notification_TourDetailsTo, lastLoadStation.City, loadingPlannedTo.Value.ToString(CustomFormats.ShortDateTimeFormat));
                }
            }

            return new NotificationData(id, title, body, notificationUri, NotificationKind.Tour);
        }

        /// <summary>
        /// Implemented per platform to display the snackbar built above.
        /// </summary>
        protected internal abstract void ShowSnackbar(SnackbarData notification);

        protected abstract void UpdateApplicationBadge(int badgeValue);

        /// <summary>
        /// Receives the full set of tour and message notifications built in one NotifyAsync call.
        /// </summary>
        protected abstract Task UpdateNotificationsAsync(IEnumerable<NotificationData> notifications);

        protected abstract Task ShowNotificationAsync(NotificationData notification);

        /// <summary>
        /// Receives DataLossId or GpsLossId from the loss methods.
        /// </summary>
        protected abstract void DissmissNotification(string id);
    }
}
