/*
 * Record of one login attempt: company, Pin, user agent, host address and a success flag. No
 * member carries [JsonProperty].
 */
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Status;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IKommserverlogin : ICreationTimestamp
	{
		int CompanyId { get; set; }

		string Pin { get; set; }

		string UserAgent { get; set; }

		string HostAddress { get; set; }

		bool Success { get; set; }
	}
}
