using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Status information of a single message.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class MessageDto : BaseDto
  {
    /// <summary>
    /// The message itself
    /// </summary>
    [JsonProperty]
    public string Text { get; set; }

    /// <summary>
    /// The timestamp representing the time when the status changed.
    /// </summary>
    [JsonProperty]
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The Guid to the belonging to file (attachment)
    /// </summary>
    [JsonProperty]
    public Guid Guid { get; set; }
  }
}
