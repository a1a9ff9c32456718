using System;
using Android.Content;
using Android.Views;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Presentation.M4A.ActionProviders
{
    /// <summary>
    /// The action bar's driving period item: it shows the driver's driving state and tells when the driver picks
    /// another one.
    /// </summary>
    public class DrivingPeriodActionProvider : ActionProvider
    {
        public DrivingPeriodActionProvider(Context context) : base(context)
        {
        }

        public event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

        public DrivingState DrivingState { get; private set; }

        public DateTime Timestamp { get; private set; }

        public void SetDrivingState(DrivingState drivingState, DateTime timestamp)
        {
            DrivingState = drivingState;
            Timestamp = timestamp;
        }

        /// <summary>The driver picks a driving state; it starts now.</summary>
        public void SelectDrivingState(DrivingState drivingState)
        {
            SetDrivingState(drivingState, DateTime.Now);
            DrivingStateChanged?.Invoke(this, new DrivingStateEventArgs(drivingState, Timestamp));
        }
    }
}
