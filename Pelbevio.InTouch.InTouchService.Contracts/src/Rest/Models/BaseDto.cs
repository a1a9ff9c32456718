using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.ComponentModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Base-class for all DTO implementations.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public abstract class BaseDto : IDtoContainer, IGpsAware
  {
    /// <summary>
    /// The CompanyId of the main connection.
    /// </summary>
    public virtual int CompanyId { get; set; }

    /// <summary>
    /// The login of the vehicle.
    /// </summary>
    public virtual string VehicleLogin { get; set; }

    /// <summary>
    /// The current session ID.
    /// </summary>
    public virtual string SessionId { get; set; }

    /// <summary>
    /// The current latitude of the vehicle.
    /// </summary>
    [JsonProperty]
    public decimal? Latitude { get; set; }
    /// <summary>
    /// The current longitude of the vehicle.
    /// </summary>
    [JsonProperty]
    public decimal? Longitude { get; set; }

    /// <summary>
    /// Serialized even when true; DefaultValue only matters if the serializer is set to ignore or
    /// populate defaults.
    /// </summary>
    [JsonProperty]
    [DefaultValue(true)]
    public virtual bool Recalculate { get; set; } = true;
  }
}
