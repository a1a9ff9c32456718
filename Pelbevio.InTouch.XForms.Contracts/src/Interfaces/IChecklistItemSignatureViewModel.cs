/*
 * A checklist item for a drawn signature. It holds the Sketch and the settable SketchPad it is
 * drawn on, background images for enabled and disabled states, and optional prompt lines. IsBlank
 * is settable, and there are commands to reset the pad and to react to a completed stroke.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemSignatureViewModel : IChecklistItemViewModel
    {
        Sketch Sketch { get; }
        SketchPad SketchPad { get; set; }
        SmartBitmap BackgroundImage { get; }
        SmartBitmap DisabledBackgroundImage { get; }
        IEnumerable<string> OptionalPrompt { get; }
        bool SignatureEnabled { get; }
        bool IsBlank { get; set; }
        ICustomCommand ResetSignatureCommand { get; }
        ICustomCommand StrokeCompletedCommand { get; }
    }
}
