using Android.Content;
using Android.Hardware;
using Android.Views;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Camera orientation listener.
    /// </summary>
    /// <seealso cref="OrientationEventListener" />
    public class CameraOrientationListener : OrientationEventListener
    {
        /// <summary>
        /// Holds the current normalized orientation.
        /// </summary>
        private int currentNormalizedOrientation;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraOrientationListener"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CameraOrientationListener(Context context)
            : base(context, SensorDelay.Normal)
        {
        }

        /// <summary>
        /// Gets the last normalized orientation, when <see cref="RememberOrientation"/> was called.
        /// </summary>
        /// <value>
        /// The last normalized orientation.
        /// </value>
        public int RememberedNormalizedOrientation { get; private set; }

        /// <summary>
        /// Called when the orientation has been changed.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        public override void OnOrientationChanged(int orientation)
        {
            // Unknown orientation is skipped so the last known value survives when the device lies
            // flat.
            if (orientation == UnknownOrientation)
            {
                return;
            }

            // Only snapped values of 0, 90, 180 or 270 are stored, so the remembered value can be
            // used directly as a rotation.
            this.currentNormalizedOrientation = this.Normalize(orientation);
        }

        /// <summary>
        /// Remembers the current orientation.
        /// </summary>
        public void RememberOrientation()
        {
            // Captures the orientation at a chosen moment, so later sensor changes do not affect
            // it.
            this.RememberedNormalizedOrientation = this.currentNormalizedOrientation;
        }

        /// <summary>
        /// Snaps to the nearest quarter turn with a 45 degree band on each side; 46 maps to 90, 45
        /// and 316 map to 0.
        /// </summary>
        private int Normalize(int degrees)
        {
            if (degrees > 315 || degrees <= 45)
            {
                return 0;
            }

            if (degrees > 45 && degrees <= 135)
            {
                return 90;
            }

            if (degrees > 135 && degrees <= 225)
            {
                return 180;
            }

            if (degrees > 225 && degrees <= 315)
            {
                return 270;
            }

            // Unreachable for values from 0 to 359, since the bands above cover that whole range.
            throw new Java.Lang.RuntimeException("The physics as we know them are no more. Watch out for anomalies.");
        }
    }
}
