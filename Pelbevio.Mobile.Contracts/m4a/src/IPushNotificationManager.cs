using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Push messages of the server for the logged-in session; TokenChanged fires when Token is replaced and
    /// must then be sent to the server.
    /// </summary>
    public interface IPushNotificationManager
    {
        event EventHandler TokenChanged;

        event EventHandler<IPushMessage> MessageReceived;

        string Token { get; set; }

        /// <summary>
        /// Registers for the session's push messages with the push service settings of the configuration.
        /// </summary>
        void SetSession(string sessionId, string applicationId, string apiKey, string databaseUrl, string senderId);

        void ClearToken();
    }
}
