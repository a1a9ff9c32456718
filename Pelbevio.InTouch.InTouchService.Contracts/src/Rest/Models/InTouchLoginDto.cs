using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Object containing all login information to log in into the InTouch system.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class InTouchLoginDto : BaseDto
  {
    /// <summary>
    /// The companyId to get the information from.
    /// </summary>
    [JsonProperty]
    public override int CompanyId { get; set; }

    /// <summary>
    /// The login of the vehicle.
    /// </summary>
    [JsonProperty]
    public override string VehicleLogin { get; set; }

    /// <summary>
    /// The login pin of the company.
    /// </summary>
    [JsonProperty]
    public int CompanyPin { get; set; }

    /// <summary>
    /// The login name of the driver
    /// </summary>
    [JsonProperty]
    public string DriverLogin { get; set; }

    /// <summary>
    /// The login pin of the vehicle.
    /// </summary>
    [JsonProperty]
    public int VehiclePin { get; set; }

    /// <summary>
    /// The id of the used device.
    /// </summary>
    [JsonProperty]
    public string DeviceId { get; set; }

    /// <summary>
    /// The id of the SIM-Card installed in the device.
    /// </summary>
    [JsonProperty]
    public string SimId { get; set; }

    /// <summary>
    /// The version of the application installed on the device.
    /// </summary>
    [JsonProperty]
    public string Version { get; set; }

    /// <summary>
    /// Flag to force the login into the system.
    /// </summary>
    [JsonProperty]
    public bool ForceLogin { get; set; }

    /// <summary>
    /// Mobile token as an alternative user identification.
    /// </summary>
    [JsonProperty]
    public string Token { get; set; }
  }
}
