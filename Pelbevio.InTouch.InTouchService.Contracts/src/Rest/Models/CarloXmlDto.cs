/*
 * Carries XML content as a string along with the company login fields.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  public sealed class CarloXmlDto : CompanyLoginDto
  {
    public string Content { get; set; }
  }
}
