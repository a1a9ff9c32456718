using Pelbevio.InTouch.InTouchService.Contracts;
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Holds the current driving state and raises DrivingStateChanged when it changes.
    /// </summary>
    public interface IDrivingStatus
    {
        event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

        DrivingState CurrentDrivingState
        {
            get;
        }

        /// <summary>
        /// Gets the timestamp associated with the current driving state
        /// </summary>
        DateTime Timestamp
        {
            get;
        }

        /// <summary>
        /// Sets the current driving state and timestamp
        /// </summary>
        /// <param name="drivingState">The driving state</param>
        /// <param name="timestamp">The timestamp</param>
        void SetCurrentDrivingState(DrivingState drivingState, DateTime timestamp);

        /// <summary>
        /// Sets the driving state on application start, without firing any event
        /// </summary>
        /// <param name="drivingState"></param>
        void InitDrivingState(DrivingState drivingState, DateTime timestamp);
    }
}
