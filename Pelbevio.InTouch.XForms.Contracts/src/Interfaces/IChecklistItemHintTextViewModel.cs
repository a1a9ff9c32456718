/*
 * A checklist item that only displays text; Value has no setter.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemHintTextViewModel : IChecklistItemViewModel
    {
        string Value { get; }
    }
}
