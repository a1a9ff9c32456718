/*
 * A checklist item of the group kind, with no members of its own.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemGroupViewModel : IChecklistItemViewModel
    {
    }
}
