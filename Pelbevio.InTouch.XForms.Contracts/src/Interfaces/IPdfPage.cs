/*
 * Lets a PDF view model toggle editing and the sketch pad.
 */
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IPdfPage
    {
        Task SetEditingEnabledAsync(bool enabled);
        void ToggleSketchPadEnabled();
    }
}
