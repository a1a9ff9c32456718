/*
 * Lists the login outcomes, with Succeeded as zero and the rest numbered in declaration order up
 * to SetupNotCompleted (10). The later names are aliases; for example, WrongLoginOrPassword and
 * CompanyDisabled share BadCompany's value 1, so they cannot be told apart.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Result of the login procedure.
	/// </summary>
	public enum LogOnResult
	{
		Succeeded,
		BadCompany,
		UnknownVehicle,
		IncorrectVehicleLogin,
		UnknownDriver,
		UnknownError,
		DuplicatedDriverLogin,
		DuplicatedVehicleLogin,
		NoInternetCommunication,
		RequestNotCompletedYet,
		SetupNotCompleted,
		Success = Succeeded,
		CompanyDisabled = BadCompany,
		WrongLoginOrPassword = BadCompany,
		WrongVehicle = UnknownVehicle,
		InvalidVehicleId = UnknownVehicle,
		WrongDriver = UnknownDriver,
		InvalidDriverId = UnknownDriver,
		WrongVehiclePin = IncorrectVehicleLogin,
		InvalidCredentials = IncorrectVehicleLogin,
		DuplicatedDriverId = DuplicatedDriverLogin,
		DuplicatedVehilceId = DuplicatedVehicleLogin,
	}
}
