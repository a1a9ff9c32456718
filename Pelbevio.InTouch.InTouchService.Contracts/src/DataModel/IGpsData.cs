/*
 * GPS fix for a vehicle with an optional driver. It has a long Id and non-nullable decimal
 * coordinates, and no member carries [JsonProperty].
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	[JsonObject(MemberSerialization.OptIn)]
	public interface IGpsData : ICreationTimestamp, IXmlTimestamp
	{
		long Id { get; set; }

		int VehicleId { get; set; }

		decimal Longitude { get; set; }

		decimal Latitude { get; set; }

		int? DriverId { get; set; }

		IVehicle Vehicle { get; set; }

		IDriver Driver { get; set; }

		string ProcessedByVersion { get; set; }
	}
}
