/*
 * Shared login state: an error message, a command that takes a VisualElement to focus, and flags
 * for re-associating a company and for a running verification.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ILoginViewModel : IViewModelBase
    {
        string ErrorMessage { get; }
        ICustomCommand<VisualElement> FocusVisualElementCommand { get; }
        bool IsReAssociateCompanyAllowed { get; }
        bool IsVerificationRunning { get; }
    }
}
