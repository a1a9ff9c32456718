using Android.Content;
using Android.Views.InputMethods;
using Plugin.CurrentActivity;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <summary>
    /// Contains function to hide the soft keyboard.
    /// </summary>
    internal sealed class KeyboardManager: IKeyboardManager
    {
        /// <summary>
        /// Closes the soft keyboard.
        /// </summary>
        public void HideKeyboard()
        {
            // Uses the activity in the foreground; with no activity, or no input service, the
            // method returns without doing anything.
            var activity = CrossCurrentActivity.Current.Activity;
            var manager = activity?.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;

            if (manager == null)
            {
                return;
            }

            // The token comes from the focused view; if no view has focus there is nothing to
            // hide.
            var windowToken = activity.CurrentFocus?.WindowToken;
            
            if (windowToken != null)
            {
                // Hiding the keyboard alone leaves the focus in place, which is why the focus is
                // then cleared on the decor view.
                manager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);

                // the new EditText is a child of the current EditText --> this workaround clears the focus completely.
                activity.Window?.DecorView?.ClearFocus();
            }
        }
    }
}
