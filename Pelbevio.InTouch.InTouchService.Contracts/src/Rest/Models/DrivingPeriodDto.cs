using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Contains information about driving state changes.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class DrivingPeriodDto : BaseDto
  {
    /// <summary>
    /// The timestamp representing the time when the status changed.
    /// </summary>
    [JsonProperty]
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The new driving period state.
    /// </summary>
    [JsonProperty]
    public DrivingState Status { get; set; }
  }
}
