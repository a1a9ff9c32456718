/*
 * Hides the on-screen keyboard through its single HideKeyboard call.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IKeyboardManager
    {
        void HideKeyboard();
    }
}
