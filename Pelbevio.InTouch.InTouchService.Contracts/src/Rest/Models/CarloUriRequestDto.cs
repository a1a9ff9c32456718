using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary> Contains all parameters for a CARLO request </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class CarloUriRequestDto : CarloRequestDto
  {
    /// <summary> Filter for the requested files </summary>
    [JsonProperty]
    public String[] Files { get; set; }
  }
}
