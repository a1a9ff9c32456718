using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Contains information about station state changes.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class StationStatusDto : BaseDto
  {
    /// <summary>
    /// The Id of the tour the station belongs to.
    /// </summary>
    [JsonProperty]
    public int Tour { get; set; }

    /// <summary>
    /// The id of the station.
    /// </summary>
    /// <remarks>If it is a wayStop, this id is negative. Use <c>Math.Abs()</c> to get the id.</remarks>
    [JsonProperty]
    public int StationId { get; set; }

    /// <summary>
    /// The timestamp representing the time when the status changed.
    /// </summary>
    [JsonProperty]
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The new station state.
    /// </summary>
    [JsonProperty]
    public StationStatus Status { get; set; }

    /// <summary>
    /// The driver detail XML
    /// </summary>
    [JsonProperty]
    public string DetailXml { get; set; }

    /// <summary>
    /// The Wab1 XML as string.
    /// </summary>
    [JsonProperty]
    public string Wab1 { get; set; }

    /// <summary>
    /// The Wab2 XML as string.
    /// </summary>
    [JsonProperty]
    public string Wab2 { get; set; }

    /// <summary>
    /// The checklist as JSON.
    /// </summary>
    [JsonProperty]
    public string Checklist { get; set; }

    /// <summary>
    /// Loading unit exchange information as JSON.
    /// </summary>
    [JsonProperty]
    public string LoadingUnitsExchange { get; set; }

    /// <summary>
    /// Flag to set a station to failed.
    /// In this case, no new status will be accepted.
    /// </summary>
    [JsonProperty]
    public bool PreventNewStatus { get; set; }
  }
}
