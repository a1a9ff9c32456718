/*
 * Routing by GeoCoordinates (0, the default) or by Address (1).
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum RoutingBy
	{
		GeoCoordinates,
		Address
	}
}
