/*
 * Holds the values a device supplies for push notifications: its token plus the application, key,
 * database and sender identifiers, and each of these five properties is marked for opt-in JSON.
 */
using System;
using Newtonsoft.Json;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IPushNotificationSettings
    {
        [JsonProperty]
        string Token { get; set; }
        [JsonProperty]
        string ApplicationId { get; set; }
        [JsonProperty]
        string ApiKey { get; set; }
        [JsonProperty]
        string DatabaseUrl { get; set; }
        [JsonProperty]
        string SenderId { get; set; }
    }
}
