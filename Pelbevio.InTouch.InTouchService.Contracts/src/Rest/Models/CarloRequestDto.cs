using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary> Base-Object for all requests of CARLO </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public abstract class CarloRequestDto : CompanyLoginDto
  {
    /// <summary> The SAS URI which is being used for the request </summary>
    [JsonProperty]
    public string Sas { get; set; }

    /// <summary> Timestamp since last transmit </summary>
    [JsonProperty]
    public DateTime SinceTimestamp { get; set; }
  }
}
