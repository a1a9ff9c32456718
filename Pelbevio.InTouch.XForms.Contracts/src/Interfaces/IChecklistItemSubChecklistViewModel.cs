/*
 * A checklist item that leads to a nested checklist. It exposes that checklist's designation,
 * whether it is valid, a border color, and a command to open it.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemSubChecklistViewModel : IChecklistItemViewModel
    {
        string SubChecklistDesignation { get; }
        bool IsChecklistValid { get; }
        Color ChecklistBorderColor { get; }
        ICustomCommand OpenSubChecklistCommand { get; }
    }
}
