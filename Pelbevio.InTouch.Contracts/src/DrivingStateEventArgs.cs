/*
 * Immutable event data pairing a driving state with its timestamp, both fixed at construction.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts
{
	public sealed class DrivingStateEventArgs : EventArgs
	{
		public DrivingStateEventArgs(DrivingState drivingState, DateTimeOffset timestamp)
		{
			this.DrivingState = drivingState;
			this.Timestamp = timestamp;
		}

		public DateTimeOffset Timestamp { get; }

		public DrivingState DrivingState { get; }
	}
}
