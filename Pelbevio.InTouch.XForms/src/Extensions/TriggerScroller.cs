using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Extensions
{
    /// <summary>
    /// A trigger action that scrolls a list view to its last item when
    /// <see cref="IsListViewScrollEnabled"/> is set, and leaves the list where it is otherwise.
    /// </summary>
    public sealed class TriggerScroller : TriggerAction<ListView>
    {
        public bool IsListViewScrollEnabled { get; set; }

        public bool IsAnimated { get; set; }

        protected override void Invoke(ListView sender)
        {
            var last = (sender.ItemsSource as IEnumerable)?.Cast<object>().LastOrDefault();
            if (this.IsListViewScrollEnabled && last != null)
            {
                sender.ScrollTo(last, ScrollToPosition.End, this.IsAnimated);
            }
        }
    }
}
