/*
 * A signature item that also carries a collection of stamp view models.
 */
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemSketchViewModel : IChecklistItemSignatureViewModel
    {
        SmartObservableCollection<IChecklistItemStampViewModel> Stamps { get; }
    }
}
