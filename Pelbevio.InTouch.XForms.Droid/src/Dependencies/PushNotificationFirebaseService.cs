/*
 * Receives Firebase Cloud Messaging callbacks as a non-exported Android service and forwards new
 * tokens and incoming messages to the manager in the static PushNotificationManager property,
 * which the manager's constructor sets. Each callback logs and swallows exceptions, so a call that
 * arrives before any manager exists only produces a logged error.
 */
using System;
using Android.App;
using Firebase.Messaging;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <summary>
    /// The firebase service.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    internal sealed class PushNotificationFirebaseService : FirebaseMessagingService
    {
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PushNotificationFirebaseService));

        /// <summary>
        /// Gets or sets the push notification manager.
        /// </summary>
        public static PushNotificationManager PushNotificationManager { get; set; }

        /// <summary>
        /// The on new token.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        public override void OnNewToken(string token)
        {
            try
            {
                base.OnNewToken(token);

                log.Debug("Refreshed token: " + token);
                // Goes through the manager's setter, which raises TokenChanged only when the value
                // differs from the stored one.
                PushNotificationManager.Token = token;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                log.Debug("From: " + message?.From);
                log.Debug($"Notification Message Id: {message?.MessageId} SentTime {message?.SentTime}");

                // The null checks above serve logging only; a null message still reaches the
                // manager, which reads its Data, so the catch below logs that failure.
                PushNotificationManager.OnMessageReceived(message);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
