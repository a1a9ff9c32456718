/*
 * Contract for a view model of one position. It holds the position's text lines, an edit command
 * gated by IsEditAllowed, and SSCC codes kept in two collections, Codes and Overs, with a toggle
 * for whether overs may be added. It also holds a checklist with its designation, border color and
 * validity, which is either shown under the position or opened in a separate dialog.
 * ResetChecklistCache is the one method, and the rest is read-only state and commands.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IPositionViewModel : IViewModelBase
    {
        IList<string> LineValues { get; }
        bool IsEditAllowed { get; }
        ICustomCommand ShowEditCommand { get; }
        bool HasSsccs { get; }
        SmartObservableCollection<ISsccViewModel> Codes { get; }
        SmartObservableCollection<ISsccViewModel> Overs { get; }
        bool OptionalSsccViewActive { get; }
        bool IsAddingOversAllowed { get; }
        ICustomCommand ToggleAddingOversCommand { get; }
        IChecklistViewModel ChecklistViewModel { get; }
        string ChecklistDesignation { get; }
        Color ChecklistBorderColor { get; }
        bool ShowChecklistUnderPosition { get; }
        bool OpenChecklistInSeparateDialog { get; }
        ICustomCommand OpenChecklistCommand { get; }
        bool IsChecklistValid { get; }
        void ResetChecklistCache();
    }
}
