namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Only Loading and Unloading have work steps in the status rules; Break and ViaPoint are
	/// handled alike.
	/// </summary>
	public enum StationType : short
	{
		/// <summary>
		/// Unloading station.
		/// </summary>
		Unloading = 0,

		/// <summary>
		/// Loading station.
		/// </summary>
		Loading = 1,

		/// <summary>
		/// Break.
		/// </summary>
		Break = 10,

		/// <summary>
		/// ViaPoint.
		/// </summary>
		ViaPoint = 20,
		unloading = Unloading,
		Delivery = Unloading,
		MainStation = Unloading,
		Source = Loading,
		AssociatedStation = Loading,
		// StationStatusHelper counts every type but None and Yard as individual, i.e. Break and ViaPoint.
		None = Unloading,
		Yard = Loading,
		Pause = Break,
		Waypoint = ViaPoint,
		// The M4A app's names.
		Beladung = Loading,
		Entladung = Unloading,
		Start = 30,
		Destination,
		// The stops whose status the driver sets: stations (unloading) and transfer points (loading).
		Station = Unloading,
		TransferPoint = Loading,
		Via = ViaPoint,
	}
}
