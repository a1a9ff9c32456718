/*
 * Holds driver data for IDriver; UpdateParent links the driver to a single vehicle session and to
 * that session's company.
 */
using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
	public class Driver : IDriver
	{
		public int Id { get; set; }
		public int CompanyId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Login { get; set; }
		public DateTime? GpsTimestamp { get; set; }
		public decimal? Longitude { get; set; }
		public decimal? Latitude { get; set; }
		public IEnumerable<IVehicleSession> VehicleSessions { get; set; }
		public ICompany Company { get; set; }

		public void UpdateParent(IVehicleSession vehicleSession)
		{
			// Replaces any earlier sessions with just this one and takes the company from the
			// session's vehicle, so the session and its Vehicle must not be null.
			VehicleSessions = new IVehicleSession[] { vehicleSession };
			Company = vehicleSession.Vehicle.Company;
		}
		// Members of the current service contracts that the M4A server does not send.
		public string ConfigurationVersion { get; set; }
		public bool? Inactive { get; set; }
	}
}
