/*
 * Reports a finished upload: the file Guid and its URL, plus the BaseDto session fields.
 */
using Newtonsoft.Json;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class UploadFileFinishedDto : BaseDto
  {
    [JsonProperty]
    public Guid Guid { get; set; }

    [JsonProperty]
    public string Url { get; set; }
  }
}
