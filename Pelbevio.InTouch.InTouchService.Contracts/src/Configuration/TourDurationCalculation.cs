/*
 * Two choices, FirstLoadingLastUnloading (0, the default) and TourStartTourEnd (1), for how tour
 * duration is bounded.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum TourDurationCalculation
	{
		FirstLoadingLastUnloading,
		TourStartTourEnd
	}
}
