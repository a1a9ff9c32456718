/*
 * Names the kinds of Carlo files; the values run from 0 (Gps) to 10 (NonImported) in declaration
 * order.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Carlo file types.
	/// </summary>
	public enum CarloFileType
	{
		Gps,
		DrivingPeriods,
		MessageVehicle,
		MessageStatus,
		StationStatus,
		TourStatus,
		Documents,
		Any,
		Archive,
		Fleet,
		NonImported
	}
}
