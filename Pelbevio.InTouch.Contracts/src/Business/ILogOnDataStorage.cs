/*
 * Holds logon inputs as read-write properties: the company number and PIN, vehicle and driver
 * logins with the vehicle PIN, a Last copy of each vehicle-side value, an app state and a service
 * URL.
 */
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.Business
{
	public interface ILogOnDataStorage : IStartableTask
	{
		int CompanyIdentification { get; set; }

		int CompanyPin { get; set; }

		string VehicleIdentification { get; set; }

		string DriverIdentification { get; set; }

		int VehiclePin { get; set; }

		string LastVehicleIdentification { get; set; }

		string LastDriverIdentification { get; set; }

		int LastVehiclePin { get; set; }

		bool ReassociateCompany { get; set; }

		LoginAppState AppState { get; set; }

		string WebserviceUrl { get; set; }
	}
}
