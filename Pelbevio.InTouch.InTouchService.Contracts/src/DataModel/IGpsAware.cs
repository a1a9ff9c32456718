/*
 * Optional position; either coordinate may be null, unlike IGpsData, where both are required
 * decimals.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	public interface IGpsAware
	{
		decimal? Latitude { get; set; }

		decimal? Longitude { get; set; }
	}
}
