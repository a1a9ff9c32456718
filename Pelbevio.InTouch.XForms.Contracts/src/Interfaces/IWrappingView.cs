/*
 * Wraps checklist item view models into the current StackLayout.
 */
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IWrappingView<out T>
    {
        StackLayout CurrentWrapper { get; }
        void Wrap(IChecklistItemViewModel viewModel);
    }
}
