/*
 * A checklist item choosing one string, SelectedItem, from ValuesForDisplay; both are settable.
 */
using System.Collections.Generic;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemSelectionViewModel : IChecklistItemViewModel
    {
        IEnumerable<string> ValuesForDisplay { get; set; }
        string SelectedItem { get; set; }
    }
}
