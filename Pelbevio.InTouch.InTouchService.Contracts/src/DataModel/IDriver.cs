using System.Collections.Generic;

using Newtonsoft.Json;

using Pelbevio.InTouch.InTouchService.Contracts.Status;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	/// <summary>
	/// Only name and login are serialized; company, sessions and version stay on the server side.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IDriver
	{
		int Id { get; set; }

		int CompanyId { get; set; }

		[JsonProperty]
		string FirstName { get; set; }

		[JsonProperty]
		string LastName { get; set; }

		[JsonProperty]
		string Login { get; set; }

		ICompany Company { get; set; }

		IEnumerable<IVehicleSession> VehicleSessions { get; }

		/// <summary>
		/// Not serialized.
		/// </summary>
		string ConfigurationVersion { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether driver is inactive. The nulllable type is used for backwards compatibility reason and should be replaced with boolean, when there is opportunity to clear the old data.
		/// </summary>
		/// <value><c>true</c> if driver is inactive; otherwise, <c>false</c>.</value>
		bool? Inactive { get; set; }
	}
}
