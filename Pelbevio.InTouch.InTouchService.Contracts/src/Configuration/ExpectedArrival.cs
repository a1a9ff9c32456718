/*
 * Chooses for which stations expected arrival is transferred; zero transfers none.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum ExpectedArrival
	{
		DoNotTransfer = 0,
		ForAllStations = 1,
		OnlyForNextStation = 2,
	}
}
