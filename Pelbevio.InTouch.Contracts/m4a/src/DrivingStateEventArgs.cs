/*
 * Carries a driving state and its timestamp to DrivingStateChanged handlers. Both values are fixed
 * at construction because the setters are private.
 */
using Pelbevio.InTouch.InTouchService.Contracts;
using System;

namespace Pelbevio.InTouch.Contracts
{
    public class DrivingStateEventArgs : EventArgs
    {
        public DrivingStateEventArgs(DrivingState drivingState, DateTime timestamp)
        {
            this.DrivingState = drivingState;
            this.Timestamp = timestamp;
        }

        public DateTime Timestamp { get; private set; }

        public DrivingState DrivingState { get; private set; }
    }
}
