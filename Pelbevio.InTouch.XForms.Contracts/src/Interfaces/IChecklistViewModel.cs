/*
 * The view model of a whole checklist. It holds the checklist definition, its storage and data,
 * the item view models, the current state and the AutoSave and ExplicitConfirm settings, plus
 * commands to finish, reset, abort and show scanning. ResultTask is a Task<IChecklistStorage>, the
 * same type most INavigationService.ShowChecklistAsync overloads return.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistViewModel : IViewModelBase
    {
        IChecklist Checklist { get; }
        IChecklistStorage ChecklistStorage { get; }
        IEnumerable<ICheckListData> CheckListData { get; }
        object Level { get; }
        SmartObservableCollection<IChecklistItemViewModel> ChecklistItemViewModels { get; }
        /// <summary>
        /// Settable, so item view models can record which of them last held focus.
        /// </summary>
        IChecklistItemViewModel LastFocusedChecklistItemViewModel { get; set; }
        ChecklistState CurrentState { get; set; }
        bool AutoSave { get; }
        bool ExplicitConfirm { get; }
        ICustomCommand AbortCommand { get; }
        /// <summary>
        /// Validate takes the same rationale flag as each item's Check; IsValid reports the outcome
        /// as a read-only bool.
        /// </summary>
        void Validate(bool rationale);
        Task SaveAsync(bool force = false);
        Task<IChecklistStorage> ResultTask { get; }
        /// <summary>
        /// Takes an untyped object, so each implementation decides which kinds of data it accepts.
        /// </summary>
        bool CanOpen(object data);
        bool IsValid { get; }
        bool CameraScannerAvailable { get; }
        ICustomCommand DoneCommand { get; }
        ICustomCommand ResetCommand { get; }
        ICustomCommand ShowScanningCommand { get; }
    }
}
