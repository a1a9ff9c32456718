/*
 * One checklist entry. Number, Matchcode, DefaultValue, ValidationValue and Position are
 * serialized. Id, Driver and CheckListDataId have no [JsonProperty] and are kept out of the JSON.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface ICheckListDataItem
	{
		int Id { get; set; }

		[JsonProperty]
		long Number { get; set; }

		[JsonProperty]
		string Matchcode { get; set; }

		[JsonProperty]
		string DefaultValue { get; set; }

		[JsonProperty]
		string ValidationValue { get; set; }

		[JsonProperty]
		int Position { get; set; }

		IDriver Driver { get; set; }

		int CheckListDataId { get; set; }
	}
}
