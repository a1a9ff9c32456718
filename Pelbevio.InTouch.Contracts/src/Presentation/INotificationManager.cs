using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// This interface is responsible for notifications.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Notifies the specified tours.
        /// </summary>
        /// <param name="tours">The active tours.</param>
        /// <param name="messages">The messages.</param>
        /// <param name="badgeValue">The badge value.</param>
        /// <returns>The task to wait.</returns>
        Task NotifyAsync(IEnumerable<ITour> tours, IEnumerable<IMessage> messages, int badgeValue);

        /// <summary>
        /// Notifies the geofence action.
        /// </summary>
        /// <param name="kind">The kind of geofence notification.</param>
        void NotifyGeofence(GeofenceActionKind kind);

        /// <summary>
        /// Barcodes notification.
        /// </summary>
        /// <param name="kind">The barcode notification kind.</param>
        /// <param name="code">The code.</param>
        /// <param name="sscc">The sscc.</param>
        void BarcodeNotification(BarcodeNotificationKind kind, string code, ISscc sscc);

        /// <summary>
        /// Notifies the lost data connection.
        /// </summary>
        /// <param name="showDismiss">True if the dismiss action should be shown </param>
        /// <param name="timestamp">Timestamp of information.</param>
        /// <returns>The task to wait.</returns>
        Task NotifyDataConnectionLossAsync(bool showDismiss, DateTime timestamp);

        /// <summary>
        /// Notifies the lost GPS reception.
        /// </summary>
        /// <param name="showDismiss">True if the dismiss action should be shown.</param>
        /// <param name="timestamp">Timestamp of information.</param>
        /// <returns>The task to wait.</returns>
        Task NotifyGpsReceptionLossAsync(bool showDismiss, DateTime timestamp);

        /// <summary>
        /// Checks the ssc checklist.
        /// </summary>
        /// <param name="sscc">The sscc.</param>
        /// <param name="ssccStatusNumber">Number of the sscc status.</param>
        /// <returns>True, if checklist is compeleted successfully.</returns>
        Task<bool> CheckSsccChecklistAsync(ISscc sscc, int ssccStatusNumber);
    }
}
