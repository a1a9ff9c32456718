using Android.Views;
using Android.Widget;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// The extension methods for TextView.
    /// </summary>
    public static class TextViewExtensions
    {
        /// <summary>
        /// Set text for TextView.
        /// If text is empty, it is hidden.
        /// </summary>
        /// <param name="textView">TextView to modify</param>
        /// <param name="text">Text that should be displayed</param>
        public static void SetTextOrHide(this TextView textView, string text)
        {
            // A text of only whitespace counts as empty, and the previous text is left in the
            // hidden view.
            if (!string.IsNullOrWhiteSpace(text))
            {
                textView.Visibility = ViewStates.Visible;
                textView.Text = text;
            }
            else
            {
                // Gone also removes the view from layout, unlike Invisible.
                textView.Visibility = ViewStates.Gone;
            }
        }
    }
}
