/*
 * Filled checklist record. Number, Matchcode and the read-only item list are serialized. Id and
 * the optional tour, station, position and SSCC ids have no [JsonProperty] and stay out of the
 * JSON.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface ICheckListData
	{
		int Id { get; set; }

		[JsonProperty]
		long Number { get; set; }

		[JsonProperty]
		string Matchcode { get; set; }

		int? TourId { get; set; }

		int? StationId { get; set; }

		int? PositionId { get; set; }

		int? SsccId { get; set; }

		[JsonProperty]
		IEnumerable<ICheckListDataItem> CheckListDataItems { get; }
	}
}
