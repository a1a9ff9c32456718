using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Object to add more status information to the system.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class StatusDto : BaseDto
  {
    /// <summary>
    /// The name of the status.
    /// </summary>
    [JsonProperty]
    public string Type { get; set; }

    /// <summary>
    /// The status as serialized JSON
    /// </summary>
    [JsonProperty]
    public string StatusJson { get; set; }
  }
}
