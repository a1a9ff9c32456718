/*
 * Loading unit at a station. Station is not serialized, so the JSON holds no back-reference. Given
 * and Taken are nullable ints, so a null value stays distinct from 0.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface ILoadingUnit
	{
		[JsonProperty]
		int Id { get; set; }

		IStation Station { get; set; }

		[JsonProperty]
		string MatchCode { get; set; }

		[JsonProperty]
		string Description { get; set; }

		[JsonProperty]
		int Number { get; set; }

		[JsonProperty]
		int? Given { get; set; }

		[JsonProperty]
		int? Taken { get; set; }
	}
}
