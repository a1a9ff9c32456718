/*
 * A checklist item of the tab kind, with no members of its own.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemTabViewModel : IChecklistItemViewModel
    {
    }
}
