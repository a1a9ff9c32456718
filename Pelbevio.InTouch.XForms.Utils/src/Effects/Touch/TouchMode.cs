/*
 * Lists two touch handling modes: touch and tap.
 */
namespace Pelbevio.InTouch.XForms.Utils.Effects.Touch
{
    public enum TouchMode
    {
        Touch,
        Tap,
    }
}
