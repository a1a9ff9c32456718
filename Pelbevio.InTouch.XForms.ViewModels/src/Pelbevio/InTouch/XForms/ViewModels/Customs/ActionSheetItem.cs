/*
 * Holds a caption, a predicate deciding visibility for a given item of type T, and an action on
 * that item. Update replaces all three at once, and the constructor delegates to it.
 */
using System;

namespace Pelbevio.InTouch.XForms.ViewModels.Customs
{
    public sealed class ActionSheetItem<T>
    {
        public ActionSheetItem(string caption, Func<T, bool> isVisible, Action<T> action)
        {
            Update(caption, isVisible, action);
        }

        public string Caption { get; private set; }
        public Func<T, bool> IsVisible { get; private set; }
        public Action<T> Action { get; private set; }

        public void Update(string caption, Func<T, bool> isVisible, Action<T> action)
        {
            Caption = caption;
            IsVisible = isVisible;
            Action = action;
        }
    }
}
