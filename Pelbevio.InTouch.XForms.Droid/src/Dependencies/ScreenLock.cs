using Android.Views;
using Plugin.CurrentActivity;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <summary>
    /// Contains function to suppress sleep.
    /// </summary>
    internal sealed class ScreenLock : IScreenLock
    {
        /// <summary>
        /// Gets a value indicating whether the sleep suppression is active.
        /// </summary>
        public bool PlatformIsActive
        {
            get
            {
                // False when there is no current activity or window, even if the flag was set on
                // an earlier activity.
                return CrossCurrentActivity.Current.Activity?.Window?.Attributes?.Flags.HasFlag(WindowManagerFlags.KeepScreenOn) == true;
            }
        }

        /// <summary>
        /// Prevent the device from going to sleep.
        /// </summary>
        public void KeepScreenOn()
        {
            // The flag belongs to the current activity's window only, so another activity has to
            // set it again; with no activity this does nothing.
            CrossCurrentActivity.Current.Activity?.Window?.AddFlags(WindowManagerFlags.KeepScreenOn);
        }

        /// <summary>
        /// Cancel the sleep suppression.
        /// </summary>
        public void AllowToFallAsleep()
        {
            // Clears only the current window's flag; a window that earlier received KeepScreenOn
            // keeps it.
            CrossCurrentActivity.Current.Activity?.Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
