using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// List of uri's to the requested files.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class FileListDto : UriListDto
  {
    /// <summary>
    /// The signature of the requested list.
    /// </summary>
    [JsonProperty]
    public string Sas { get; set; }

    /// <summary>
    /// The next timestamp to request.
    /// </summary>
    [JsonProperty]
    public DateTime NextTimestamp { get; set; }
  }
}
