/*
 * A checklist item of the contact kind that adds no members to IChecklistItemViewModel.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemContactViewModel : IChecklistItemViewModel
    {
    }
}
