using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// List of uri's for navigation.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class UriListDto
  {
    /// <summary>
    /// List of uri's
    /// </summary>
    [JsonProperty]
    public string[] Uris { get; set; }
  }
}
