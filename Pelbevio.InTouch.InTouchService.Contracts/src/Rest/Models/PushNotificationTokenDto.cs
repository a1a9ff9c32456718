/*
 * Sends a push notification token along with the BaseDto session and position fields.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class PushNotificationTokenDto : BaseDto
  {
    [JsonProperty]
    public string Token { get; set; }
  }
}
