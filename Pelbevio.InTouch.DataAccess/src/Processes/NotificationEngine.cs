/*
 * Reacts to each data refresh of the repository. It collects, from the current vehicle session,
 * the tours in a status the driver should notice and the messages from dispatch that have only
 * arrived. It passes both lists and their summed count to the notification manager. The handler is
 * async void, so any failure is caught and logged here rather than escaping into the event source.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    /// <summary>
    /// After each data refresh hands the notification manager the tours and messages the driver has
    /// not seen yet (new, changed or cancelled tours; unread messages from dispatch), their count
    /// as badge.
    /// </summary>
    internal class NotificationEngine : DataRefreshTask
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NotificationEngine));

        private readonly INotificationManager notificationManager;

        public NotificationEngine(IDataRepository dataRepository, INotificationManager notificationManager)
            : base(dataRepository)
        {
            this.notificationManager = notificationManager;
        }

        protected override async void DataRepositoryDataRefreshed(object sender, EventArgs ev)
        {
            try
            {
                var vehicle = this.GetVehicleSession()?.Vehicle;
                // Default status counts as unseen, together with new, changed and cancelled tours.
                var tours = vehicle?.Tours?.Where(t => t.Status == TourStatus.NewTour || t.Status == TourStatus.Changed || t.Status == TourStatus.Cancelled || t.Status == TourStatus.Default).ToList();
                var messages = vehicle?.Messages?.Where(m => !m.FromVehicle && m.Status == MessageStatus.Arrived).ToList();
                // With no session, no vehicle, or no tour or message list, nothing is sent, not
                // even a zero badge. Empty lists are still sent, with a count of 0.
                if (tours == null || messages == null)
                {
                    return;
                }

                await this.notificationManager.NotifyAsync(tours, messages, tours.Count + messages.Count);
            }
            catch (Exception ex)
            {
                log.Error("Notify failed", ex);
            }
        }
    }
}
