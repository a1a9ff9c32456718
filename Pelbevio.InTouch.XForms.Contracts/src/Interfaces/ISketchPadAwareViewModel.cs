/*
 * Sketch pad members shared by screens that take a drawing; unlike ISignatureViewModel, the
 * background images, prompt and enabled flag are settable here.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Views;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ISketchPadAwareViewModel
    {
        Sketch Sketch { get; }
        SketchPad SketchPad { get; set; }
        SmartBitmap BackgroundImage { get; set; }
        SmartBitmap DisabledBackgroundImage { get; set; }
        IEnumerable<string> OptionalPrompt { get; set; }
        bool SignatureEnabled { get; set; }
        bool IsBlank { get; set; }
    }
}
