/*
 * The base contract shared by every checklist item view model. It links to the IChecklistItem
 * data, the owning checklist view model and an optional parent item, so items form a tree. It also
 * carries the field type, designation and flags, and the life cycle calls to initialise, evaluate,
 * check, save, clear and drop temporary files.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemViewModel : IViewModelBase
    {
        IChecklistItem ChecklistItem { get; set; }
        IChecklistViewModel ChecklistViewModel { get; set; }
        IChecklistItemViewModel Parent { get; set; }
        string Guid { get; }
        long Number { get; set; }
        ChecklistFieldType FieldType { get; set; }
        FormattedString Designation { get; set; }
        bool IsMandatory { get; set; }
        bool IsRelevant { get; }
        bool IsBoundable { get; }
        bool HasErrors { get; }
        Task InitAsync();
        void Evaluate();
        /// <summary>
        /// The rationale flag matches the one passed to IChecklistViewModel.Validate.
        /// </summary>
        bool Check(bool rationale);
        bool IsDirty { get; set; }
        /// <summary>
        /// force is false when omitted, the same as in IChecklistViewModel.SaveAsync; IsDirty is
        /// settable, so callers can mark or reset pending changes.
        /// </summary>
        Task SaveAsync(bool force = false);
        Task ClearAsync();
        Task ClearTempFilesAsync();
    }
}
