/*
 * A checklist item whose place in the layout is a settable ChecklistSegmentPosition.
 */
using Pelbevio.InTouch.XForms.Contracts.Enums;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemSegmentViewModel : IChecklistItemViewModel
    {
        ChecklistSegmentPosition ChecklistSegmentPosition { get; set; }
    }
}
