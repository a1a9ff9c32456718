namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Numbers 3 and above 4 are unused, so casts from stored or server ints may yield undefined
	/// values.
	/// </summary>
	public enum DrivingState : short
	{
		None = 0,

		Drive = 1,

		Work = 2,

		// Gap
		Break = 4,
		// DrivingStateInteraction shows None as availability.
		Availability = None,
		Standby = None,
		WaitingForDriving = None,
		OutOfService = None,
		Disconnected = None,
		Driving = Drive,
		WorkingWhileDriving = Work,
		Stopping = Break,
		// The M4A app's names.
		Busy = Work,
		Resting = Break,
		Stopped = None,
		Undefined = None,
	}
}
