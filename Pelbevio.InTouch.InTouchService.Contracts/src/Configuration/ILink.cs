/*
 * Same two serialized members as IInTouchLink, designation and URI, as a separate type.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface ILink
	{
        [JsonProperty]
		string Designation { get; }

        [JsonProperty]
		string Uri { get; }
    }
}
