/*
 * Holds a point's longitude and latitude as floats for IWaypoint.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
	using Pelbevio.Mobile.Contracts;

	internal sealed class Waypoint : IWaypoint
	{
		public float Longitude { get; set; }

		public float Latitude { get; set; }
	}
}
