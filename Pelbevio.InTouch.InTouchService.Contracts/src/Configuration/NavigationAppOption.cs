/*
 * Aliases share values: NotSet equals Ask (0) and Routable equals Routing (1).
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum NavigationAppOption
	{
		Ask,
		Routing,
		Address,
		NotSet = Ask,
		Routable = Routing,
	}
}
