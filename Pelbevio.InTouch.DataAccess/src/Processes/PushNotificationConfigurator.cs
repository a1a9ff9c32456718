/*
 * Keeps the server informed of the device's push token. StartAsync subscribes to the push
 * manager's TokenChanged and Halt unsubscribes. On each change the token is sent only if both it
 * and the session id are non-blank. If the server answers false or the call throws, the token is
 * set back to null on the manager.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    /// <summary>
    /// Hands a new push token to the server while a session exists; a token the server does not
    /// take is dropped, so push falls back to polling.
    /// </summary>
    internal class PushNotificationConfigurator : StartableTaskBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PushNotificationConfigurator));

        private readonly IPushNotificationManager pushNotificationManager;
        private readonly ICommunicationService communication;
        private readonly IDataAccessContext context;

        public PushNotificationConfigurator(IPushNotificationManager pushNotificationManager, ICommunicationService communication, IDataAccessContext context)
        {
            this.pushNotificationManager = pushNotificationManager;
            this.communication = communication;
            this.context = context;
        }

        public override Task StartAsync()
        {
            this.pushNotificationManager.TokenChanged += this.PushNotificationManagerTokenChanged;
            return Task.CompletedTask;
        }

        public override void Halt()
        {
            this.pushNotificationManager.TokenChanged -= this.PushNotificationManagerTokenChanged;
        }

        /// <summary>
        /// The handler is async void, so exceptions from the send must be caught here; they could
        /// not reach any caller.
        /// </summary>
        private async void PushNotificationManagerTokenChanged(object sender, EventArgs e)
        {
            var token = this.pushNotificationManager.Token;
            // Without a session the token is neither sent nor cleared; it stays on the manager as
            // it is.
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(this.context.SessionId))
            {
                return;
            }

            try
            {
                // The send uses CancellationToken.None, so it is not cut short by Halt and may
                // finish after the handler has been unsubscribed.
                if (await this.communication.SendPushNotificationTokenAsync(token, CancellationToken.None))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            this.pushNotificationManager.Token = null;
        }
    }
}
