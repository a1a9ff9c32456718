using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary> Base object which contains informations for a CARLO request </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class CompanyLoginDto
  {
    /// <summary> The companyId </summary>
    [JsonProperty]
    public int CompanyId { get; set; }

    /// <summary> The password for the COM-Server </summary>
    [JsonProperty]
    public string ComserverPassword { get; set; }

    /// <summary> The CARLO version </summary>
    [JsonProperty]
    public string CarloVersion { get; set; }
  }
}
