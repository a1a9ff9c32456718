/*
 * Driving-state record for a driver. Under opt-in serialization, neither its own members nor
 * ICreationTimestamp's carry [JsonProperty].
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IDrivingPeriod : ICreationTimestamp, IXmlTimestamp
	{
		int Id { get; set; }

		int DriverId { get; set; }

		DrivingState Status { get; set; }

		IDriver Driver { get; set; }

		string ProcessedByVersion { get; set; }
	}
}
