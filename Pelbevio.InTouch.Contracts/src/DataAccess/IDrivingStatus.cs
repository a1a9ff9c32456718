/*
 * Holds the current driving state and its timestamp, which are set together through
 * SetCurrentDrivingStateAsync, and raises events on state changes and on dialog requests.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IDrivingStatus
	{
		event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

		DrivingState CurrentDrivingState { get; }

		DateTimeOffset Timestamp { get; }

		event EventHandler DrivingStateDialogRequested;

		Task SetCurrentDrivingStateAsync(DrivingState drivingState, DateTimeOffset timestamp);

	    void RequestDrivingStateDialog();
    }
}
