/*
 * Holds the company id, vehicle login and session id, which are replaced either from a session
 * object or from three separate values.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IDataAccessContext
	{
		int CompanyId { get; }

		string VehicleLogin { get; }

		string SessionId { get; }

		void Update(IVehicleSession newSession);

		void Update(int companyId, string vehicleLogin, string sessionId);
	}
}
