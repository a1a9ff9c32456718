/*
 * Adds nothing to CarloRequestDto; the type alone sets this request apart.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  [JsonObject(MemberSerialization.OptIn)]
  public sealed class CarloXmlRequestDto : CarloRequestDto
  {
  }
}
