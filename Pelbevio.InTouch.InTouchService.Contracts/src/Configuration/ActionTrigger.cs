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
		// The M4A app's names (older configuration).
		NoStatus = None,
		OnArrive = Arrival,
		StatusBeginLoadingUnloading = WorkStart,
		StatusEndLoadingUnloading = WorkEnd,
		StatusDeparture = Departure,
		StatusProblemReported,
		OnConfirm,
		// A station's Completed status is its departure (StationStatusExtra).
		OnExecute = Departure,
		OnFail = StatusProblemReported,
	}
}
