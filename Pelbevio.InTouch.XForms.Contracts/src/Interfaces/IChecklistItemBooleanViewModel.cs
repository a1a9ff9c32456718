/*
 * A checklist item holding a yes/no answer in the settable IsToggled.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemBooleanViewModel : IChecklistItemViewModel
    {
        bool IsToggled { get; set; }
    }
}
