using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Object which represents a file beeing transmitted
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class FileDto : BaseDto
  {
    /// <summary>
    /// The unique ID of the file.
    /// </summary>
    [JsonProperty]
    public Guid Guid { get; set; }

    /// <summary>
    /// The checksum of the file.
    /// </summary>
    [JsonProperty]
    public string Checksum { get; set; }

    /// <summary>
    /// The filename of the file.
    /// </summary>
    [JsonProperty]
    public string Filename { get; set; }

    /// <summary>
    /// The type of the file.
    /// </summary>
    [JsonProperty]
    public FileType Type { get; set; }

    /// <summary>
    /// The tonr of the file.
    /// </summary>
    [JsonProperty]
    public long? Tonr { get; set; }

    /// <summary>
    /// The tanr of the file.
    /// </summary>
    [JsonProperty]
    public long? Tanr { get; set; }

    /// <summary>
    /// The stationId of the file.
    /// </summary>
    [JsonProperty]
    public long? StationId { get; set; }

    /// <summary>
    /// The length of the original file.
    /// </summary>
    [JsonProperty]
    public int Length { get; set; }

    /// <summary>
    /// The guid of the message that belongs to the file.
    /// </summary>
    [JsonProperty]
    public Guid? MessageGuid { get; set; }

    /// <summary>
    /// Nullable, so a file without a parent serializes as null rather than an empty Guid.
    /// </summary>
    [JsonProperty]
    public Guid? ParentGuid { get; set; }

    /// <summary>
    /// Nullable like the other reference ids; null means no category was sent.
    /// </summary>
    [JsonProperty]
    public long? DocumentCategoryId { get; set; }
  }
}
