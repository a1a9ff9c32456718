/*
 * Serialized pair of a designation and a URI string; LinksCommon in the configuration holds an
 * array of them.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IInTouchLink
	{
        [JsonProperty]
        string Designation { get; }

        [JsonProperty]
        string Uri { get; }
    }
}
