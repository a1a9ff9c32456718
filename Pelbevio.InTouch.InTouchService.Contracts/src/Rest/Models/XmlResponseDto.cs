/*
 * Returns a batch of XML strings and the timestamp to use for the next request.
 */
using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class XmlResponseDto
  {
    [JsonProperty]
    public DateTime NextTimestamp { get; set; }

    [JsonProperty]
    public string[] Xmls { get; set; }
  }
}
