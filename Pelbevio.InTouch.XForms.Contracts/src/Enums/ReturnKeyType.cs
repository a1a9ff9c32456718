/*
 * Return key styles that a text entry can request from the keyboard, with Default first.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum ReturnKeyType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send,
    }
}
