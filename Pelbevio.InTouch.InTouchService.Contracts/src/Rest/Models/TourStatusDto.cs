using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Contains information about tour state changes.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class TourStatusDto : BaseDto
  {
    /// <summary>
    /// The id of the tour.
    /// </summary>
    [JsonProperty]
    public int TourId { get; set; }

    /// <summary>
    /// The timestamp representing the time when the status changed.
    /// </summary>
    [JsonProperty]
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The driver detail XML
    /// </summary>
    [JsonProperty]
    public string DetailXml { get; set; }

    /// <summary>
    /// The new tour state.
    /// </summary>
    [JsonProperty]
    public TourStatus Status { get; set; }

    /// <summary>
    /// Flag to confirm the assignment of the tour.
    /// </summary>
    [JsonProperty]
    public bool Confirmed { get; set; }

    /// <summary>
    /// Custom data associated with a dispo 2 work.
    /// </summary>
    [JsonProperty]
    public string CustomData { get; set; }
  }
}
