namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Enumeration of all available trigger.
	/// </summary>
	public enum ActionTrigger
	{
		/// <summary>
		/// Arrival to Departure take 1 to 4 from the implicit numbering.
		/// </summary>
		None = 0,
		Arrival,
		WorkStart,
		WorkEnd,
		Departure,
		OnArrived = Arrival,
		OnWorkStarted = WorkStart,
		OnWorkFinished = WorkEnd,
		OnDeparted = Departure,
	}
}
