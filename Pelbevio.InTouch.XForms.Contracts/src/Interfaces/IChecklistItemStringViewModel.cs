/*
 * A text checklist item; FocusOnEntry is a settable Action, so another party supplies the code
 * that moves focus into the entry.
 */
using System;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemStringViewModel : IChecklistItemViewModel
    {
        string Value { get; set; }
        bool IsFocusOnEntry { get; set; }
        Action FocusOnEntry { get; set; }
    }
}
