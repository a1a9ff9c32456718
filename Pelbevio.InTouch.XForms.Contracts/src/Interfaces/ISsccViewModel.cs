/*
 * Contract for one SSCC entry in a list: its ISscc and code, its text lines, a status text with
 * its StatusType, a mark flag, and commands for options, setting the status and removing the code.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ISsccViewModel : IViewModelBase
    {
        ISscc Sscc { get; }
        string Code { get; }
        IEnumerable<string> SsccLines { get; }
        string Status { get; }
        StatusType StatusType { get; }
        bool IsMarked { get; set; }
        bool HasContextMenu { get; }
        ICustomCommand OpenSsccOptionsCommand { get; }
        ICustomCommand SetSsccStatusCommand { get; }
        ICustomCommand RemoveSsccCodeCommand { get; }
    }
}
