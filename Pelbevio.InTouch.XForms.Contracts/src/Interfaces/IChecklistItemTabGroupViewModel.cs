/*
 * A checklist item grouping tabs, with the chosen tab held as an int in SelectedTab.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemTabGroupViewModel : IChecklistItemViewModel
    {
        int SelectedTab { get; set; }
    }
}
