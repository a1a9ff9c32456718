using System;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// Extensions for android View class.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Post action on view. In case, that method is being executed in main thread - action in invoked immediately.
        /// </summary>
        /// <param name="view">View that has message loop.</param>
        /// <param name="action">Action to be invoked on view loop.</param>
        public static void PostOnView(this View view, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The action runs inline only on the main thread, and from any other thread it is
            // queued to the view's UI loop.
            if (Looper.MyLooper() != Looper.MainLooper)
            {
                view.Post(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Sets the text on specified control in a thread safe way.
        /// </summary>
        /// <param name="view">View that has message loop.</param>
        /// <param name="text">The new text as a string value.</param>
        public static void SetControlText(this TextView view, string text)
        {
            // The text is captured when the call is made, and is applied later when called from a
            // worker thread.
            view.PostOnView(() => view.Text = text);
        }

        public static void AttachClickToEvent(this View parentView, int resourceId, Action clickAction)
        {
            var view = parentView.FindViewById(resourceId);
            if (view != null)
            {
                // Every call adds another handler, so attaching twice runs the action twice. A
                // missing resource id is silently ignored.
                view.Click += (sender, e) =>
                {
                    if (clickAction != null)
                    {
                        clickAction();
                    }
                };
            }
        }

        /// <summary>
        /// Converts a view state to a boolean.
        /// </summary>
        /// <param name="viewStates">The state to convert.</param>
        /// <returns>A boolean if the view is visible.</returns>
        public static bool ToBoolean(this ViewStates viewStates)
        {
            return viewStates == ViewStates.Visible;
        }

        /// <summary>
        /// Converts a boolean to a ViewState. Visible, if the parameter is true else invisible.
        /// </summary>
        /// <param name="visible">Determine of the new ViewState is visible or invisible.</param>
        /// <returns>The new generated ViewState.</returns>
        public static ViewStates ToViewState(this bool visible)
        {
            // False maps to Invisible, which keeps the view's space, not Gone. ToBoolean treats
            // both Gone and Invisible as false.
            return visible ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
