/*
 * Contract for a signature screen: a sketch pad over a background image, with a separate image for
 * the disabled state, optional prompt lines, and blank and done-icon flags. It has edit, save and
 * close commands.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ISignatureViewModel : IViewModelBase
    {
        Sketch Sketch { get; }
        SketchPad SketchPad { get; set; }
        SmartBitmap BackgroundImage { get; }
        SmartBitmap DisabledBackgroundImage { get; }
        IEnumerable<string> OptionalPrompt { get; }
        bool SignatureEnabled { get; }
        bool IsBlank { get; set; }
        bool ShowDoneIcon { get; }
        ICustomCommand EditSignatureCommand { get; }
        ICustomCommand SaveSignatureCommand { get; }
        ICustomCommand CloseCommand { get; }
        /// <summary>
        /// The bool? result allows null as a third outcome beside true and false.
        /// </summary>
        Task<bool?> ResultTask { get; }
    }
}
