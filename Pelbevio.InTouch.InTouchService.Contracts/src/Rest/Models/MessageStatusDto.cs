using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Status information of a single message.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class MessageStatusDto : BaseDto
  {
    /// <summary>
    /// The timestamp representing the time when the status changed.
    /// </summary>
    [JsonProperty]
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The status transition from server to device.
    /// </summary>
    [JsonProperty]
    public MessageStatus Status { get; set; }

    /// <summary>
    /// Guid to identify the message in COM-Server.
    /// </summary>
    [JsonProperty]
    public Guid Guid { get; set; }

    /// <summary>
    /// Defaults to false when absent from the JSON.
    /// </summary>
    [JsonProperty]
    public bool Confirmed { get; set; }
  }
}
