/*
 * Two logout kinds; Logout, Logoff and Driver are aliases sharing their values.
 */
namespace Pelbevio.InTouch.Contracts.Business
{
	public enum LogOutType
	{
		Company,
		Vehicle,
		Logout = Company,
		Logoff = Vehicle,
		Driver = Vehicle,
	}
}
