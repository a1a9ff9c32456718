/*
 * Holds the push notification settings; the constructor fills the application id, API key,
 * database address and sender id with fixed defaults, and Token stays null until assigned.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class PushNotificationSettings : IPushNotificationSettings
    {
        public PushNotificationSettings()
        {
            ApplicationId = "YOUR_APPLICATION_ID";
            ApiKey = "YOUR_API_KEY";
            DatabaseUrl = "https://push-database.example";
            SenderId = "YOUR_SENDER_ID";
        }
        public string Token { get; set; }
        public string ApplicationId { get; set; }
        public string ApiKey { get; set; }
        public string DatabaseUrl { get; set; }
        public string SenderId { get; set; }
    }
}
