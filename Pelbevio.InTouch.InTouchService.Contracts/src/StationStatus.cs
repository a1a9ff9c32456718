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
		ChecklistDone = 9,
		Reported = 10,
		Aborted = 11,
		NotConfirmed = 12,
		ToBeSent = 13,
		Untouched = Unknown,
		Incomplete = Unknown,
		Empty = Unknown,
		NotarrivedYet = Unknown,
		Open = Unknown,
		New = Unknown,
		// IsVisible names the progress steps Accepted, InProgress, Closed, Departed, and Canceled.
		Accepted = Arrived,
		Arriving = Arrived,
		Approached = Arrived,
		InProgress = WorkStarted,
		Working = WorkStarted,
		Closed = WorkEnded,
		WorkFinished = WorkEnded,
		Departing = Departed,
		Finished = Departed,
		Completed = Departed,
		Problem = Error,
		ProblemReported = Error,
		PositionInfo = PositionChecklist,
		Confirmed = LoadingUnitsExchange,
		// The M4A app's names.
		Arrival = Arrived,
		Incoming = Arrived,
		Started = WorkStarted,
		LoadingStart = WorkStarted,
		BeginLoadingUnloading = WorkStarted,
		LoadingEnd = WorkEnded,
		EndLoadingUnloading = WorkEnded,
		Departure = Departed,
		Complete = Departed,
		Done = Departed,
		Failed = Error,
		NotStarted = Unknown,
		Planned = Unknown,
		LoadingUnits = LoadingUnitsExchange,
		NotDone = 14,
		Partial,
		// A station not served is the M4A app's problem report (the Functions' problem item asks for its reason).
		NotServed = Error,
		ServiceBreak = 17,
		Weight,
		WAY,
		UpdateChangedValues,
		// The M4A app's cancel of a station: a status of its own, shown as not started.
		Canceled,
		// The M4A station views' names.
		None = Unknown,
		NotProcessed = Unknown,
		LoadingStarted = WorkStarted,
		Processing = WorkStarted,
		LoadingEnded = WorkEnded,
		Processed = WorkEnded,
		Left = Departed,
		ProcessingError = Error,
	}
}
