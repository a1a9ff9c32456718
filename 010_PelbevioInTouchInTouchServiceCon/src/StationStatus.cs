namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// GetNextStatus relies on Unknown to Departed being consecutive and ordered, so do not insert
	/// values between them.
	/// </summary>
	public enum StationStatus : short
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Arrival.
		/// </summary>
		Arrived = 1,

		/// <summary>
		/// Work started.
		/// </summary>
		WorkStarted = 2,

		/// <summary>
		/// Work ended.
		/// </summary>
		WorkEnded = 3,

		/// <summary>
		/// Departure from source.
		/// </summary>
		Departed = 4,

		/// <summary>
		/// Arrival / Lounching / not allowed.
		/// </summary>
		Error = 5,

		/// <summary>
		/// User defined.
		/// </summary>
		User = 6,

		/// <summary>
		/// Position checklist location and orientation check.
		/// </summary>
		PositionChecklist = 7,

		/// <summary>
		/// Loading unit exchange report.
		/// </summary>
		LoadingUnitsExchange = 8,

		Accepted = 9,

		InProgress = 10,

		Closed = 11,

		Canceled = 12,
	}
}
