namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// We have this value because FollowOnvoly lib uses own communication service (with local DB) and we do not have control on it.
	/// However for driving state we have no local DB as we do not need it (we do not keep history).
	/// That's why we need this value to request status change from that lib.
	/// </summary>
	public enum DrivingStateAction
	{
		/// <summary>
		/// Members after None count on implicitly, from Drive = 1 to Readiness = 5.
		/// </summary>
		None = 0,
		Drive,
		Work,
		Pause,
		Dialog,
		Readiness,
		Driving = Drive,
		WorkingWhileDriving = Work,
		Stopping = Pause,
		WaitingForUserInput = Dialog,
		OutOfService = Readiness,
		// The M4A app's names (tour and station configuration).
		DoNothing = None,
		DrivingStart = Drive,
		WorkStart = Work,
		BreakStart = Pause,
		End = Readiness,
		SetDriving = Drive,
		SetBusy = Work,
		SetResting = Pause,
		SetDisabled = Readiness,
		AskForState = Dialog,
		Incomplete = 6,
	}
}
