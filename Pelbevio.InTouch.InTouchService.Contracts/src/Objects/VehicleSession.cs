/*
 * Holds one vehicle's login session: driver and vehicle, login and end times, device data,
 * counters and the session URL. Only SessionId is marked with JsonProperty.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
	using System;
	using Newtonsoft.Json;
	using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

	public sealed class VehicleSession : IVehicleSession
	{
		public int? VehicleId { get; set; }

		public DateTime DateLogin { get; set; }

		public DateTime DateSessionEnd { get; set; }

		public int? DriverId { get; set; }

		[JsonProperty]
		public string SessionId { get; set; }

		public string Device { get; set; }

		public string Simimsi { get; set; }

		public string Version { get; set; }

		public DateTime? CreationTimestamp { get; set; }

		public DateTime? LastChangeTimestamp { get; set; }

		public IDriver Driver { get; set; }

		public IVehicle Vehicle { get; set; }

		public int? Pending { get; set; }

		public int? ModificationCounter { get; set; }

		public string FileChecksum { get; set; }

		public IPushNotificationSettings PushNotification { get; set; }

		public string Url { get; set; }

		/// <summary>
		/// Appends the suffix to Url with no separator, so a null Url yields just the suffix.
		/// </summary>
		public string GetExternalUrl(string sufix)
		{
			return Url + sufix;
		}

		/// <summary>
		/// Casts Vehicle and Driver to their concrete classes and links each back to this session,
		/// so both must be set and of those classes.
		/// </summary>
		public void UpdateParent()
		{
			((Vehicle)Vehicle).UpdateParent(this);
			((Driver)Driver).UpdateParent(this);
		}
	}
}
