using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  /// <summary>
  /// Request to get detailed information about the company.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class IntouchCompanyDto : BaseDto
  {
    /// <summary>
    /// The companyId to get the information from.
    /// </summary>
    [JsonProperty]
    public override int CompanyId { get; set; }

    /// <summary>
    /// The login pin of the company.
    /// </summary>
    /// <remarks>Not required for request from SSO.</remarks>
    [JsonProperty]
    public int CompanyPin { get; set; }
  }
}
