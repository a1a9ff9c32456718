/*
 * Contract for a view model that shows a PDF in a web view, with an optional document password, a
 * sketch pad for drawing a signature over it, and a related attachment. It has commands to load,
 * clear, save the signature, open an external viewer and close. IsRunning is read-only, and
 * margins are recalculated asynchronously.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IPdfViewModel : IViewModelBase
    {
        IPdfPage PdfPage { get; set; }
        PdfWebView PdfWebView { get; set; }
        Sketch Sketch { get; }
        SketchPad SketchPad { get; set; }
        string DocumentPassword { get; set; }
        bool IsRunning { get; }
        ICustomCommand LoadPdfCommand { get; }
        ICustomCommand EnableSignatureCommand { get; }
        ICustomCommand ClearDocumentCommand { get; }
        ICustomCommand SaveSignatureCommand { get; }
        ICustomCommand OpenExternalViewerCommand { get; }
        ICustomCommand CloseCommand { get; }
        Task<Thickness> RecalculateMarginsAsync();
        IAttachmentViewModel Attachment { get; set; }
    }
}
